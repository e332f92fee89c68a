/*
 * Declares an empty CartContentProvider class in the client utility namespace.
 */
namespace Jallebex.Client.Utility
{
    public class CartContentProvider
    {
    }
}
