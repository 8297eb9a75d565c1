/*
 * Alert dialogs the platform side provides: one with only a cancel button, and one with accept and
 * cancel that yields a bool.
 */
using System.Threading.Tasks;

namespace Services
{
    public interface IAlertService
    {
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
    }
}
