/*
 * Role entity with a numeric Id and a name.
 */
namespace Jallebex.Domain
{
    public class UserRole
    {
        public int Id { get; set; }
        public string RoleName { get; set; }
    }
}
