/*
 * Account entity: an Id, a user name and one credentials row.
 */
namespace Jallebex.Domain
{
    public class Account
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public UserCredentials UserCredentials { get; set; }
    }
}
