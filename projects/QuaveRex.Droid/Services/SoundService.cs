/*
 * Plays an embedded sound by writing its bytes to an "audio" folder in the activity's cache
 * directory and playing that file with a new MediaPlayer, releasing the previous player first so
 * only one sound plays at a time.
 */
using System.IO;
using Android.Media;

namespace Services
{
    public class SoundService : ISoundService
    {
        private readonly AndroidActivityService _activityService;

        private readonly EmbeddedResourceService _embeddedResourceService;
        
        private MediaPlayer _mediaPlayer;

        public SoundService(AndroidActivityService activityService, EmbeddedResourceService embeddedResourceService)
        {
            _activityService = activityService;
            _embeddedResourceService = embeddedResourceService;
        }

        public void PlaySound(string name)
        {
            var cacheDir = Path.Combine(_activityService.Activity.CacheDir!.AbsolutePath, "audio");
            if (!Directory.Exists(cacheDir))
            {
                Directory.CreateDirectory(cacheDir);
            }
            var filePath = Path.Combine(cacheDir, name);
            // A missing resource returns quietly, leaving any current sound playing.
            var bytes = _embeddedResourceService.GetBytes(name);
            if (bytes == null)
                return;
            // The file is rewritten on every call, even when it already exists.
            File.WriteAllBytes(filePath, bytes);
            
            _mediaPlayer?.Stop();
            _mediaPlayer?.Release();
            _mediaPlayer = new MediaPlayer();
            _mediaPlayer.Reset();
            _mediaPlayer.SetDataSource(filePath);
            // Prepare is synchronous, so this call blocks until the file is ready to play.
            _mediaPlayer.Prepare();
            _mediaPlayer.Looping = false;
            _mediaPlayer.Start();
            _mediaPlayer.SetVolume(1f, 1f);
            
        }
    }
}
