/*
 * An empty interface with a static slot, Service, where one implementation can be set for the
 * whole app.
 */
namespace Services
{
    public interface ICryptographyService
    {
    }

    public static class CryptographyExtension
    {
        public static ICryptographyService Service { get; set; }
    }
}
