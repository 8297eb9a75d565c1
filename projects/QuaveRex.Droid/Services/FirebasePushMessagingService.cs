/*
 * Receives Firebase Cloud Messaging callbacks in a non-exported Android service and hands new
 * tokens and message data to FirebasePushNotifications.
 */
using System.Collections.Generic;
using Android.App;
using Firebase.Messaging;

namespace Services
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebasePushMessagingService : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            FirebasePushNotifications.SetToken(token);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            // The message's data map is copied into a new dictionary before it is passed on.
            FirebasePushNotifications.OnNotification(new Dictionary<string, string>(message.Data));
        }
    }
}
