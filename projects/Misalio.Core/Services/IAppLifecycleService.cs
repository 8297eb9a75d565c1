/*
 * Reports whether the app is resumed and raises an event when that changes.
 */
using System;

namespace Services
{
    public interface IAppLifecycleService
    {
        bool Resumed { get; }
        event Action ResumedChanged;
    }
}
