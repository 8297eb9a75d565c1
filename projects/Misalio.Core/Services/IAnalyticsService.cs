/*
 * Analytics sink for named events with string parameters and for exceptions flagged fatal or not.
 */
using System;
using System.Collections.Generic;

namespace Services
{
    public interface IAnalyticsService
    {
        void LogEvent(string eventName, Dictionary<string, string> eventParams);
        void LogException(Exception ex, bool isFatal);
    }
}
