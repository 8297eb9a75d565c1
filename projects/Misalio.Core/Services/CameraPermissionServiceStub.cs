/*
 * Permission service that reports camera access as denied in every form, and whose access request
 * completes at once without doing anything.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Services
{
    public class CameraPermissionServiceStub : ICameraPermissionService
    {
        public PermissionState PermissionState => PermissionState.Denied;
        public event Action PermissionStateChanged;

        public IObservable<PermissionState> ObservePermissionState()
        {
            // Observable.Return emits Denied once and then completes, so subscribers never see a
            // later change.
            return Observable.Return<PermissionState>(PermissionState.Denied);
        }

        public Task RequestAccess()
        {
            return Task.CompletedTask;
        }
    }
}
