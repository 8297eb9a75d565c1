/*
 * Camera permission: its current state, a stream of state changes and a request call.
 */
using System;
using System.Threading.Tasks;

namespace Services
{
    public enum PermissionState
    {
        NotRequested,
        Granted,
        Denied,
    }

    public interface ICameraPermissionService
    {
        PermissionState PermissionState { get; }
        IObservable<PermissionState> ObservePermissionState();
        Task RequestAccess();
    }
}
