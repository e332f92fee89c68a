/*
 * Credentials row keyed by its account's Id, holding the hashed password and a role.
 */
using System.ComponentModel.DataAnnotations;

namespace Jallebex.Domain
{
    public class UserCredentials
    {
        [Key]
        public int AccountId { get; set; }
        public string UserPassword { get; set; }
        public int UserRoleId { get; set; }
        public UserRole UserRole { get; set; }
    }
}
