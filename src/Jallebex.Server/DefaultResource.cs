namespace Jallebex.Server
{
    // The shared resource that Startup hands to the data annotations localizer.
    public class DefaultResource
    {
    }
}
