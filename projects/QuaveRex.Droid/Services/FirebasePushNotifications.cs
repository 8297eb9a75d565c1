/*
 * Obtains the Firebase Messaging token once an activity exists and publishes incoming
 * notifications as an observable. The token and the latest constructed instance are static, so the
 * static SetToken and OnNotification reach the service from code that holds no instance.
 */
using Android.Gms.Extensions;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Firebase.Messaging;

namespace Services
{
    public class FirebasePushNotifications : IPushNotifications
    {
        private static readonly Logger Log = TorlaToLoggerBuilder.Get();
        
        private readonly AndroidActivityService _androidActivityService;
        
        private static string _token;
        /// <summary>
        /// Each construction replaces this, so notifications go to the newest instance only.
        /// </summary>
        private static FirebasePushNotifications _current;
        public string Token => _token;

        /// <summary>
        /// Seeded with null so the subject holds a value before any notification arrives.
        /// </summary>
        private readonly BehaviorSubject<Dictionary<string, string>> _notification = new BehaviorSubject<Dictionary<string, string>>(null);
        
        public string ProviderName { get; } = "FirebaseMessaging";

        public FirebasePushNotifications(AndroidActivityService androidActivityService)
        {
            _androidActivityService = androidActivityService;
            _current = this;
            Init();
        }

        /// <summary>
        /// With withLastStored the latest non-null notification is replayed; otherwise Skip(1)
        /// drops the value current at subscription so only later notifications pass.
        /// </summary>
        public IObservable<Dictionary<string, string>> ObserveNotification(bool withLastStored)
        {
            if (withLastStored)
                return _notification.Where(it => it != null);
            return _notification.Skip(1);
        }
        
        public async void Init()
        {
            await _androidActivityService.GetActivityAsync();
            // The wait grows by 5 s after each failed attempt, giving 5 s, 10 s, 15 s and so on,
            // with no attempt limit.
            var firebaseRetryMs = 5000;
            while (true)
            {
                try
                {
                    var result = await FirebaseMessaging.Instance.GetToken();
                    // Interpolation turns a null result into an empty string, which counts as a
                    // failure and is retried.
                    var token = $"{result}";
                    if (!string.IsNullOrEmpty(token))
                    {
                        SetToken(token);
                        return;
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e?.Message);
                }
                await System.Threading.Tasks.Task.Delay(firebaseRetryMs);
                firebaseRetryMs += 5000;
            }
        }

        public static void SetToken(string token)
        {
            Log.Info("token: " + token);
            _token = token;
        }

        /// <summary>
        /// The notification is dropped when no instance has been constructed yet.
        /// </summary>
        public static void OnNotification(Dictionary<string, string> data)
        {
            _current?._notification.OnNext(data);
        }

        public bool CanRequestPermissions => false;

        public void RequestPermissions()
        {
        }
    }
}
