/*
 * Gets or sets whether the screen is kept on.
 */
namespace Services
{
    public interface IScreenOnService
    {
        bool KeepScreenOn { get; set; }
    }
}
