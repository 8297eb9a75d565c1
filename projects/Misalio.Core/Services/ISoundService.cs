/*
 * Plays a sound by name.
 */
namespace Services
{
    public interface ISoundService
    {
        void PlaySound(string name);
    }
}
