/*
 * Push notifications: the device token, permission requests, and a stream of received
 * notifications that can replay the last stored one.
 */
using System;
using System.Collections.Generic;

namespace Services
{
    public interface IPushNotifications
    {
        string? Token { get; }
        bool CanRequestPermissions { get; }
        void RequestPermissions();
        IObservable<Dictionary<string, string>> ObserveNotification(bool withLastStored);
    }
}
