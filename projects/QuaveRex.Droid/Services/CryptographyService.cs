/*
 * Android implementation of ICryptographyService that declares no members of its own.
 */
namespace Services
{
    public class CryptographyService : ICryptographyService
    {
    }
}
