/*
 * Android subclass of UnhandledService that adds no members of its own.
 */
namespace Services
{
    public class AndroidUnhandledService : UnhandledService
    {
    }
}
