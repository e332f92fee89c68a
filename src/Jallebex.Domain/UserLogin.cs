/*
 * Plain data: an account id, role text and user name.
 */
namespace Jallebex.Domain
{
    public class UserLogin
    {
        public int UserAccId { get; set; }
        public string UserRoles { get; set; }
        public string UserName { get; set; }
    }
}
