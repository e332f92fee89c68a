/*
 * Declares an empty CommonService class in the client request namespace.
 */
namespace Jallebex.Client.Data.Requests
{
    public class CommonService
    {
    }
}
