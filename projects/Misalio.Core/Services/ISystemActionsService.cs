/*
 * System actions: quit the app, open the settings app, clear cookies.
 */
namespace Services
{
    public interface ISystemActionsService
    {
        void Quit();
        void OpenSystemSettingsApp();
        void ClearCookies();
    }
}
