/*
 * Storage helpers for doubles kept as culture-free strings, and a scope that keeps the screen on
 * until it is disposed.
 */
using System;
using System.Globalization;
using Utils;

namespace Services
{
    public static class ServiceExtensions
    {
        public static void SaveDouble(this IStorage storage, string key, double value)
        {
            // The "R" format with the invariant culture writes 0.1 as "0.1" in any locale, so
            // LoadDouble parses back the same value.
            storage.SaveString(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static double LoadDouble(this IStorage storage, string key, double defaultValue)
        {
            // A missing key or text that does not parse gives defaultValue.
            return double.TryParse(storage.LoadString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// Dispose restores the earlier value rather than false, so nested scopes work: the outer
        /// saves false, the inner saves true, disposing the inner keeps the screen on and disposing
        /// the outer turns it off.
        /// </summary>
        public static IDisposable UsingKeepScreenOn(this IScreenOnService screenOn)
        {
            var previous = screenOn.KeepScreenOn;
            screenOn.KeepScreenOn = true;
            return new ActionDisposable(() => screenOn.KeepScreenOn = previous);
        }
    }
}
