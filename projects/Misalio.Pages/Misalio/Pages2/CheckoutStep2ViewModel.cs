/*
 * Backs the second checkout step. It fills the address fields from the checkout model's user, lets
 * a picker choose a state as an index into StateCodes.All, and on Next validates the fields. When
 * anything changed, it sends the address with the shared model's name, phone and email to
 * MisalioApi.UserUpdate, then ValidateUser, and stores the result in the shared
 * CheckoutParams.Payload. The next-step action runs only after all of that succeeds; any failure
 * is tracked and shown as an alert.
 */
using Microsoft.Maui.Graphics;
using Misalio.Storyboards;

namespace Misalio.Pages2;

using Utils;
using Services;

class CheckoutStep2ViewModel : NotifyPropertyChanged
{
    readonly IAlertService _alertService;
    readonly TrackerComponent _tracker;
    readonly CheckoutParams _model;
    readonly Action _nextCommand;

    bool _loading;
    public System.Action Close { get; }
    public System.Action NextCommand { get; }
    public bool Loading
    {
        get => _loading;
        private set => Setter(ref _loading, value, nameof(Loading));
    }
    public string Address1Entry { get; set; }
    public string Address2Entry { get; set; }
    public string CityEntry { get; set; }
    public string ZipEntry { get; set; }
    int _stateEntryIndex;
    public int StateEntryIndex
    {
        get => _stateEntryIndex;
        // Passes the names of the derived StateEntry and StateEntryColor, so bindings to the
        // display text and colour refresh when the index changes.
        set => Setter(ref _stateEntryIndex, value, nameof(StateEntry), nameof(StateEntryColor));
    }
    /// <summary>
    /// ElementAtOrDefault returns a default pair with a null Key for an index out of range, such as
    /// -1, so an unset state shows faded text.
    /// </summary>
    public Color StateEntryColor => StateCodes.All.ElementAtOrDefault(StateEntryIndex).Key != null ? Colors.Black : Colors.Black.WithAlpha(0.4f);
    public string StateEntry => StateCodes.All.ElementAtOrDefault(StateEntryIndex).Value ?? "  Select state";
    public List<string> StateList { get; }
    public Action<object> StateSelectedAction { get; }

    public CheckoutStep2ViewModel(
        IAlertService alertService,
        TrackerComponent tracker,
        CheckoutParams model,
        Action close,
        Action nextCommand)
    {
        _alertService = alertService;
        _tracker = tracker;
        _model = model;
        _nextCommand = nextCommand;

        Address1Entry = model.User?.address1;
        Address2Entry = model.User?.address2;
        CityEntry = model.User?.city;
        ZipEntry = model.User?.zip;
        // User may be null here, and the null-conditional then passes null to GetIndexOf.
        StateEntryIndex = StateCodes.GetIndexOf(model.User?.state);

        StateList = StateCodes.All.Select(it => it.Value).ToList();
        // The picker hands back the chosen display value, which GetIndexOf maps back to an index;
        // a non-string item becomes null.
        StateSelectedAction = obj =>
        {
            var value = obj as string;
            StateEntryIndex = StateCodes.GetIndexOf(value);
        };

        Close = close;
        NextCommand = OnNextCommand;
    }

    /// <summary>
    /// Validation failures are raised as exceptions so that one catch tracks them and shows their
    /// message text as the alert body.
    /// </summary>
    async void OnNextCommand()
    {
        try
        {
            if (Address1Entry.IsEmpty())
                throw new Exception("'Street num, P.O. box, c/o' is required");
            if (CityEntry.IsEmpty())
                throw new Exception("City is required");
            // This range check guards the indexer on the next line.
            if (StateEntryIndex < 0 || StateCodes.All.Count <= StateEntryIndex)
                throw new Exception("State is required");
            var state = StateCodes.All[StateEntryIndex].Key;
            // The ZIP code needs at least five characters, so "1234" is rejected.
            if (ZipEntry.IsEmpty() || ZipEntry.Length < 5)
                throw new Exception("ZIP is required");

            // The server call is skipped only when the address and the step-one name and phone
            // fields are unchanged, no email is required and the payload is complete.
            var shouldCallUpdateUser =
                _model.User.state != state ||
                _model.User.address1 != Address1Entry ||
                _model.User.address2 != Address2Entry ||
                _model.User.city != CityEntry ||
                _model.User.firstName != _model.FirstNameEntry ||
                _model.User.lastName != _model.LastNameEntry ||
                _model.User.phone != _model.PhoneEntry ||
                _model.User.zip != ZipEntry ||
                _model.IsEmailRequired ||
                _model.Payload.incomplete;
            if (shouldCallUpdateUser)
            {
                Loading = true;

                var updateUserEmail = _model.IsEmailRequired ? _model.EmailEntry : _model.User.email;
                await MisalioApi.UserUpdate(
                    _model.Session,
                    updateUserEmail,
                    _model.FirstNameEntry,
                    _model.LastNameEntry,
                    Address1Entry,
                    Address2Entry,
                    CityEntry,
                    state,
                    ZipEntry,
                    _model.PhoneEntry);

                // A user still incomplete after the update raises an error, so Payload is replaced
                // only by a complete result and navigation stops.
                var validateUser = await MisalioApi.ValidateUser(_model.Session);
                if (validateUser.incomplete) throw new Exception("User incomplete");
                _model.Payload = validateUser;
            }

            _tracker.TrackEvent("SecondCheckoutNextPressed", "success", "true");
            _nextCommand?.Invoke();
        }
        catch (Exception ex)
        {
            _tracker.TrackEvent("SecondCheckoutNextPressed", "success", "false");
            await _alertService.DisplayAlert("Checkout", ex.Message, "OK");
        }
        finally
        {
            // Clears the busy flag on every path, including when the update was skipped.
            Loading = false;
        }
    }
}
