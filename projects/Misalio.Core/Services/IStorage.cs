/*
 * String storage by key, with a default for missing keys; saving null is allowed.
 */
namespace Services
{
    public interface IStorage
    {
        string? LoadString(string key, string defaultValue = null);
        void SaveString(string key, string? value);
    }
}
