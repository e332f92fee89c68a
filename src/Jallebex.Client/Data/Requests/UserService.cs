/*
 * Declares an empty UserService class in the client request namespace.
 */
namespace Jallebex.Client.Data.Requests
{
    public class UserService
    {
    }
}
