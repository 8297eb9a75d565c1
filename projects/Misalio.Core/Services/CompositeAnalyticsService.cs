/*
 * Passes each analytics call on to every service given to the constructor, in the order they were
 * given.
 */
using System;
using System.Collections.Generic;

namespace Services
{
    public class CompositeAnalyticsService : IAnalyticsService
    {
        private readonly IAnalyticsService[] _services;

        /// <summary>
        /// With no arguments, params yields an empty array and both methods then do nothing.
        /// </summary>
        public CompositeAnalyticsService(params IAnalyticsService[] services)
        {
            _services = services;
        }

        public void LogEvent(string eventName, Dictionary<string, string> eventParams)
        {
            // An exception from one service ends the loop, so the services after it do not receive
            // the event.
            foreach (var service in _services)
            {
                service.LogEvent(eventName, eventParams);
            }
        }

        public void LogException(Exception ex, bool isFatal)
        {
            foreach (var service in _services)
            {
                service.LogException(ex, isFatal);
            }
        }
    }
}
