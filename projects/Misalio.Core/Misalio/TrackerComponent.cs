/*
 * Sends named analytics events through IAnalyticsService and turns each parameter value into a
 * string with ToString. Its extensions wrap an Action or an observable so that the event is logged
 * whenever the action runs or the observable emits.
 */
using System.Reactive.Linq;
using Services;

namespace Misalio;

public class TrackerComponent
{
    readonly IAnalyticsService _analytics;

    public TrackerComponent(IAnalyticsService analytics)
    {
        _analytics = analytics;
    }

    internal void NoTrackButton2(string actionName)
    {
    }
    internal void NoTrackButton(string actionName)
    {
    }

    internal void NoTrackReview2(string actionName)
    {
    }

    public void TrackEvent(string eventName) =>
        _analytics.LogEvent(eventName, null);
    /// <summary>
    /// A null value throws on the ToString call before anything is logged.
    /// </summary>
    public void TrackEvent<TValue1>(string eventName, string key1, TValue1 value1) =>
        _analytics.LogEvent(eventName, new Dictionary<string, string> { { key1, value1!.ToString()! } });
    internal void TrackEvent<TValue1, TValue2>(string eventName, string key1, TValue1 value1, string key2, TValue2 value2) =>
        _analytics.LogEvent(eventName, new Dictionary<string, string> { { key1, value1!.ToString()! }, { key2, value2!.ToString()! } });
}

public static class TrackerComponentExtensions
{
    public static Action MakeTracking<TValue1>(
        this Action action,
        TrackerComponent tracker,
        string eventName,
        string key1, Func<TValue1> value1) =>
        () =>
        {
            // The event is logged before the wrapped action runs. value1 is evaluated on each
            // call, so it reports the value current at click time.
            tracker.TrackEvent(eventName, key1, value1()!.ToString());
            action();
        };

    public static Action MakeTracking(
        this Action action,
        TrackerComponent tracker,
        string eventName) =>
        () =>
        {
            tracker.TrackEvent(eventName);
            action();
        };

    public static Action MakeTracking(
        this TrackerComponent tracker,
        string eventName,
        Action action) =>
        () =>
        {
            tracker.TrackEvent(eventName);
            action();
        };

    public static IObservable<T> MakeTracking<T>(this IObservable<T> obs, TrackerComponent tracker, string eventName) =>
        obs.Select(it =>
        {
            tracker.TrackEvent(eventName);
            return it;
        });
}
