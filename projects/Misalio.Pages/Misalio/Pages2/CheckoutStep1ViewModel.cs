/*
 * Backs checkout step one. The constructor fills any blank name and phone from the signed-in user.
 * NextCommand checks each entry in turn: it shows the first failure as an alert, and when every
 * check passes it calls the next-step callback.
 */
using Misalio.Storyboards;

namespace Misalio.Pages2;

using Utils;
using Services;

class CheckoutStep1ViewModel
{
    readonly IAlertService _alertService;
    readonly CheckoutParams _model;
    readonly Action _nextCommand;

    public System.Action Close { get; }
    public System.Action NextCommand { get; }
    public bool IsEmailRequired => _model.IsEmailRequired;
    // the entries go straight into CheckoutParams, step 2 sends them
    public string FirstNameEntry { get => _model.FirstNameEntry; set => _model.FirstNameEntry = value; }
    public string LastNameEntry { get => _model.LastNameEntry; set => _model.LastNameEntry = value; }
    public string PhoneEntry { get => _model.PhoneEntry; set => _model.PhoneEntry = value; }
    public string EmailEntry { get => _model.EmailEntry; set => _model.EmailEntry = value; }

    public CheckoutStep1ViewModel(
        IAlertService alertService,
        TrackerComponent tracker,
        CheckoutParams model,
        Action close,
        Action nextCommand)
    {
        _alertService = alertService;
        _model = model;
        _nextCommand = nextCommand;

        // ??= fills only entries that are still null, so text already in the model stays; with no
        // User they stay null.
        model.FirstNameEntry ??= model.User?.firstName;
        model.LastNameEntry ??= model.User?.lastName;
        model.PhoneEntry ??= model.User?.phone;

        Close = close;
        NextCommand = OnNextCommand;
    }

    async void OnNextCommand()
    {
        try
        {
            // The checks run in this order and stop at the first that fails, and its message
            // becomes the alert text; the email is checked only when IsEmailRequired.
            if (FirstNameEntry.IsEmpty())
                throw new Exception("First name is required");
            if (LastNameEntry.IsEmpty())
                throw new Exception("Last name is required");
            if (PhoneEntry.IsEmpty())
                throw new Exception("Phone is required");
            if (IsEmailRequired && !EmailEntry.IsEmail())
                throw new Exception("Email is incorrect");

            // Reached only after every check passes; a null callback does nothing.
            _nextCommand?.Invoke();
        }
        catch (Exception ex)
        {
            await _alertService.DisplayAlert("Checkout", ex.Message, "OK");
        }
    }
}
