/*
 * Base view model that exposes Loading and NoInternet flags with change notification, and wraps
 * actions so that Loading is raised before they run. WithCheckInternet also asks the API for
 * connectivity and then either runs the action or sets NoInternet and clears Loading.
 * NoInternetClose lets the view dismiss that state.
 */
using System;
using Utils;

namespace Misalio.Pages2
{
    internal class DefaultBaseViewModel : NotifyPropertyChanged
    {
        private bool _loading;
        private bool _noInternet;

        public bool Loading
        {
            get => _loading;
            set => Setter(ref _loading, value, nameof(Loading));
        }

        public bool NoInternet
        {
            get => _noInternet;
            set => Setter(ref _noInternet, value, nameof(NoInternet));
        }

        public Action NoInternetClose => () => { NoInternet = false; };

        public Action WithLoading(Action action)
        {
            // The returned Action is an async lambda, so callers cannot await it. Loading stays
            // true after the action runs, so the wrapped action must clear it.
            return async () =>
            {
                Loading = true;
                await Tasks.NextFrame();

                action.Invoke();
            };
        }

        public Action WithCheckInternet(Action action)
        {
            return async () =>
            {
                Loading = true;
                await Tasks.NextFrame();

                // Only the offline branch resets Loading; when the check succeeds, the action is
                // expected to clear it.
                var hasInternet = await MisalioApi.CheckInternet();
                if (hasInternet)
                {
                    action.Invoke();
                }
                else
                {
                    NoInternet = true;
                    Loading = false;
                }
            };
        }
    }
}
