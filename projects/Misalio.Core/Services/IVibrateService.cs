/*
 * Plays the success vibration.
 */
namespace Services
{
    public interface IVibrateService
    {
        void CompleteSuccess();
    }
}
