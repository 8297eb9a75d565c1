/*
 * Backs checkout step three: the payment method choice, the bonus code, the agreement toggle and
 * the final sale. The constructor wires the actions and starts loading the cart's total offer and
 * each book's details. It also applies again any bonus code kept in Cfg. Payment method and bonus
 * code changes are written to Cfg as well as to the bound properties. A successful sale clears the
 * Cfg bonus code and the cart before OpenThankYou runs.
 */
using Microsoft.Maui.Controls;
using Misalio.Core.Services;
using Misalio.Model;
using Misalio.Pages2.Checkout;

namespace Misalio.Pages2;

using Utils;
using Services;

class CheckoutStep3ViewModel : NotifyPropertyChanged
{
    readonly ICart _cart;
    readonly Cfg _cfg;
    readonly IAlertService _alertService;
    readonly Session _session;

    bool _isPaypalMethod;
    string _bonusCode;
    string _bonusDescription;
    double _totalOffer;
    IEnumerable<object> _books;
    bool _isAgree;
    bool _loading;

    public System.Action Close { get; set; }
    // session, total of the order, order id
    public Action<Session, double, string> OpenThankYou { get; set; }
    public System.Action UseCheckPayment { get; }
    public System.Action UsePaypalPayment { get; }
    public System.Action ChangePaypalEmail { get; }
    public Action<object> ApplyBonus { get; }
    public Action<object> RemoveBonus { get; }
    public System.Action OpenOrderDetails { get; }
    public System.Action ToggleAgree { get; }
    public System.Action OpenTerms { get; }
    public System.Action SellBooks { get; }
    public string PaypalEmail { get; }
    public bool IsPaypalMethod
    {
        get => _isPaypalMethod;
        private set => Setter(ref _isPaypalMethod, value, nameof(IsPaypalMethod));
    }
    public string BonusCode
    {
        get => _bonusCode;
        private set => Setter(ref _bonusCode, value, nameof(BonusCode));
    }
    public string BonusDescription
    {
        get => _bonusDescription;
        private set => Setter(ref _bonusDescription, value, nameof(BonusDescription));
    }
    public double TotalOffer
    {
        get => _totalOffer;
        private set => Setter(ref _totalOffer, value, nameof(TotalOffer));
    }
    public IEnumerable<object> Books
    {
        get => _books;
        private set => Setter(ref _books, value, nameof(Books));
    }
    public bool IsAgree
    {
        get => _isAgree;
        private set => Setter(ref _isAgree, value, nameof(IsAgree));
    }
    public bool Loading
    {
        get => _loading;
        private set => Setter(ref _loading, value, nameof(Loading));
    }

    public CheckoutStep3ViewModel(
        ICart cart,
        Cfg cfg,
        IBookInfoService bookInfoService,
        IAlertService alertService,
        TrackerComponent tracker,
        Session session,
        string paypalEmail,
        Action openOrderDetails,
        Action openTerms,
        Action changePaypal)
    {
        _cart = cart;
        _cfg = cfg;
        _alertService = alertService;
        _session = session;

        PaypalEmail = paypalEmail;
        // PayPal starts selected only if Cfg prefers it and a PayPal email exists; a stored
        // preference with an empty email gives false.
        IsPaypalMethod = cfg.Checkout_IsPaypalMethod && !paypalEmail.IsEmpty();
        // The chained assignment sets both the Cfg preference and the bound property to false.
        UseCheckPayment = () => IsPaypalMethod = _cfg.Checkout_IsPaypalMethod = false;
        // без подтверждённого PayPal сначала его страница
        UsePaypalPayment = () =>
        {
            if (PaypalEmail.IsEmpty())
                changePaypal();
            else
                IsPaypalMethod = _cfg.Checkout_IsPaypalMethod = true;
        };
        ChangePaypalEmail = changePaypal;
        // ApplyBonus gets the command parameter; anything that is not a string reaches
        // OnApplyBonus as null.
        ApplyBonus = code => OnApplyBonus(code as string);
        // Clears the code, the description and the Cfg copy; given the Entry as its parameter, it
        // also empties that Entry's text.
        RemoveBonus = entry =>
        {
            BonusCode = BonusDescription = _cfg.SharedBonusCode = null;
            if (entry is Entry bonusCodeEntry)
                bonusCodeEntry.Text = "";
        };
        OpenOrderDetails = openOrderDetails;
        ToggleAgree = () => IsAgree = !IsAgree;
        OpenTerms = openTerms;
        SellBooks = OnSellBooks;

        Tasks.AsyncVoid(async () =>
        {
            TotalOffer = await cart.GetTotalOffer(bookInfoService);
            // Books is built after TotalOffer, with the book lookups running together;
            // Task.WhenAll keeps input order, so Books lists the items in cart order.
            Books = await Task.WhenAll(cart.Items.Select(async it =>
            {
                var book = await bookInfoService.GetBookDescriptionAsync(it.ISBN13, it.FirstInCart);
                return new OrderDetailsItemViewModel(book.ImageUrl, book.Title, book.ISBN13, book.ISBN10,
                    it.Condition, it.Edition, it.Quantity, await it.GetPriceAsync(bookInfoService));
            }));
        });

        // A bonus code left in Cfg is sent to MisalioApi again on opening, which fills
        // BonusDescription.
        if (!cfg.SharedBonusCode.IsEmpty())
            OnApplyBonus(cfg.SharedBonusCode);
    }

    /// <summary>
    /// Loading is on for the request and is cleared in finally, even on failure. BonusCode and the
    /// Cfg copy take the code from the response, not the code that was passed in; on failure both
    /// keep their earlier values.
    /// </summary>
    async void OnApplyBonus(string code)
    {
        try
        {
            Loading = true;
            var bonus = await MisalioApi.ApplyBonusCode(_session, code);
            BonusDescription = bonus.description;
            BonusCode = _cfg.SharedBonusCode = bonus.code;
        }
        catch (Exception ex)
        {
            await _alertService.DisplayAlert("Bonus code", ex.ExtractMessage(), "OK");
        }
        finally
        {
            Loading = false;
        }
    }

    async void OnSellBooks()
    {
        try
        {
            Loading = true;
            // The sale sends the cart items, the payment choice and the current BonusCode, which
            // may be null.
            var order = await MisalioApi.Sell(_session, _cart.Items, IsPaypalMethod, BonusCode);
            // The bonus code and the cart are cleared only after Sell succeeds; on failure both
            // remain and the alert shows the message.
            _cfg.SharedBonusCode = null;
            _cart.Clear();
            // order_id is passed as a string, together with the order total from the response.
            OpenThankYou?.Invoke(_session, order.total, order.order_id.ToString());
        }
        catch (Exception ex)
        {
            await _alertService.DisplayAlert("Checkout", ex.ExtractMessage(), "OK");
        }
        finally
        {
            Loading = false;
        }
    }
}
