/*
 * Opens a URI in the browser outside the app.
 */
namespace Services
{
    public interface IExternalAppService
    {
        void OpenBrowser(string uri);
    }
}
