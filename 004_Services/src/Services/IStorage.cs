namespace Services
{
    public interface IStorage
    {
        string? LoadString(string key, string defolt = null);
        void SaveString(string key, string? value);
    }
}
