/*
 * Runs the scan-to-cart home screen: it creates the page widget, receives all of the page's user
 * events through IHomePageListener, and turns scanned or typed ISBNs into cart items after looking
 * up the book and its price. RunAsync keeps the screen on and watches camera permission until the
 * state passed in completes, which OpenProfile or OpenCart trigger. A found book is either added
 * to the cart at once when auto-add is on, or shown in a confirmation dialog whose answer arrives
 * later in OnBookConfirmed; _currentCartItem carries the item between those calls.
 * _lastScannedIsbn and _lastScannedTime suppress repeated reads of one barcode.
 */
using Misalio;
using Misalio.Core;
using Misalio.Core.Models;
using Misalio.Core.Services;
using Misalio.Model;
using static Misalio.Storyboards.MainStoryboardTemplate2;
using Microsoft.Maui.Controls;
using Services;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Utils;
using CameraUtils = Widgets.Camera.CameraUtils;

namespace CalroVio.NewPages
{
    class HomePageController : DefaultPageControllerBase, IHomePageListener
    {
        private HomePageWidget? _page;
        private readonly ICart _cart;
        private readonly IBookInfoService _bookInfoService;
        private readonly TorlaToContainer _servicesContainer;
        private readonly TrackerComponent _tracker;
        private HomePageState _state;

        public override DefaultPageWidgetBase Page => _page!;

        public HomePageController(TorlaToContainer servicesContainer, TrackerComponent tracker)
        {
            _servicesContainer = servicesContainer;
            _tracker = tracker;
            _cart = servicesContainer.Cart;
            _bookInfoService = servicesContainer.BookInfo;
            // The auto-add checkbox starts from the stored config value, and the controller
            // registers itself as the listener, so every page event comes back through the
            // explicit interface methods below.
            _page = new HomePageWidget(servicesContainer)
            {
                AutoAdding = servicesContainer.Config.Camera_AutoAddToCart,
                Listener = this
            };
        }

        private DateTime _lastScannedTime = DateTime.MinValue;

        /// <summary>
        /// Last ISBN accepted from the camera; an identical ISBN is ignored until 10 seconds after
        /// that acceptance, and AddIsbn clears it when it opens the confirmation dialog.
        /// </summary>
        private ISBN? _lastScannedIsbn = null;

        /// <summary>
        /// Item waiting in the confirmation dialog; AddIsbn sets it when auto-add is off, and
        /// OnBookConfirmed consumes and clears it.
        /// </summary>
        private CartItem2? _currentCartItem;

        private CancellationTokenSource? _cts = null;

        /// <summary>
        /// Stores the state so OpenProfile and OpenCart can complete it; the awaited GetResult ends
        /// the run, and the using blocks end keep-screen-on and both subscriptions on that exit,
        /// also when an exception escapes.
        /// </summary>
        internal async Task RunAsync(HomePageState state)
        {
            _state = state;
            
            CancellationTokenSource cts = Utils.Tasks.NewCts(ref _cts);
            // This token goes to Subscribe, where a delayed permission request checks it before
            // asking.
            CancellationToken token = cts.Token;
            try
            {
                // Fills the cart count and total once at start, without animation.
                UpdateCartInfo(false);
                using (_servicesContainer.ScreenOn.UsingKeepScreenOn())
                using (Subscribe(_servicesContainer.CameraPermission, token))
                {
                    await state.GetResult();
                }
                return;
            }
            finally
            {
                Utils.Tasks.DeleteCts(ref cts);
            }
        }

        /// <summary>
        /// Any permission state other than Granted shows the no-permission overlay. Access is
        /// requested shortly after start and again on every resume, but only while the state is
        /// still NotRequested. Disposing the returned CompositeDisposable ends both subscriptions.
        /// </summary>
        private IDisposable Subscribe(ICameraPermissionService cameraPermissionService, CancellationToken token)
        {
            var permissionSubscription = cameraPermissionService.ObservePermissionState().Subscribe(it => _page!.NoCameraPermissions = it != PermissionState.Granted);

            // async void: the 100 ms delay runs without blocking the caller, and the token check
            // drops the request if it was cancelled during that delay.
            async void RequestAccessIfNeeded()
            {
                await Task.Delay(100);
                if (token.IsCancellationRequested) return;
                if (_servicesContainer.CameraPermission.PermissionState == PermissionState.NotRequested)
                    cameraPermissionService.RequestAccess();
            }

            RequestAccessIfNeeded();

            var appLifecycle = _servicesContainer.AppLifecycle;
            // The Where filter lets only events that leave the app resumed through, so going to
            // the background requests nothing.
            var resumedSubscription = Observable.FromEvent(h => appLifecycle.ResumedChanged += h, h => appLifecycle.ResumedChanged -= h).Where(_ => appLifecycle.Resumed).Subscribe(it =>
            {
                RequestAccessIfNeeded();
            });

            return new System.Reactive.Disposables.CompositeDisposable { permissionSubscription, resumedSubscription };
        }

        void IHomePageListener.OnAutoAddToCartChanged(bool value)
        {
            // Persists the checkbox so the next page starts with the same setting, then tracks the
            // change.
            _servicesContainer.Config.Camera_AutoAddToCart = value;
            _tracker.TrackEvent("AutoAddToCart", "enabled", value);
        }

        void IHomePageListener.OnTorchChanged(bool value)
        {
            _tracker.TrackEvent("FlashPressed", "activate", value);
        }

        void IHomePageListener.OpenSettings()
        {
            _servicesContainer.SystemActions.OpenSystemSettingsApp();
        }

        void IHomePageListener.OnBookConfirmed(ISBN isbn)
        {
            // Adds only if the pending item matches the confirmed ISBN's 13-digit value and is not
            // already in the cart; the pending item is cleared in every case, so a repeated
            // confirmation adds nothing.
            if (_currentCartItem != null && _currentCartItem.ISBN13 == isbn.Value && !_cart.Contains(_currentCartItem.ISBN13))
            {
                _tracker.TrackEvent("AddToCartFromQRReader");
                _cart.Add(_currentCartItem);
                UpdateCartInfo(true);
            }

            _currentCartItem = null;
        }

        void IHomePageListener.OnBookConfirmationCancelled()
        {
            _tracker.TrackEvent("AddToCartFromQRReaderClosed");
        }

        /// <summary>
        /// async void: the count is read at once, the total is awaited from the book info service,
        /// and the page updates only after that await.
        /// </summary>
        private async void UpdateCartInfo(bool animated)
        {
            int count = _cart.GetTotalQuantity();
            double total = await _cart.GetTotalOffer(_bookInfoService);
            _page!.UpdateCartInfo(count, total, animated);
        }

        /// <summary>
        /// Frames are ignored while the confirmation dialog is open, while loading, or while
        /// offline. Example: ISBN A accepted at t=0, read again at t=5 is dropped, read at t=12 is
        /// accepted because 0+10 &lt; 12. The time updates only on acceptance, so repeated reads of
        /// A do not stretch the window.
        /// </summary>
        void IHomePageListener.OnBarcodeScanned(Widgets.Camera.FrameResult frameResult)
        {
            if (_page == null || _page.ConfirmBookDialog != null) return;
            if (_page.Loading || _page.NoInternet || _page.ConfirmBookDialog != null)
            {
                return;
            }

            if (_lastScannedTime.AddSeconds(10.0) < DateTime.Now)
                _lastScannedIsbn = null;
            foreach (string code in CameraUtils.GetIsbnList(frameResult))
            {
                if (ISBN.TryParse(code, out ISBN isbn))
                {
                    // return rather than continue: a frame whose first parseable ISBN repeats the
                    // last one adds nothing, even if it holds other codes.
                    if (_lastScannedIsbn==isbn)
                        return;

                    _servicesContainer.Vibrate.CompleteSuccess();
                    _servicesContainer.Sound.PlaySound("complete3.wav");

                    _lastScannedIsbn = isbn;
                    _lastScannedTime = DateTime.Now;

                    AddIsbn(isbn);
                    _tracker.TrackEvent("Scaned", "ISBN", isbn);
                    // Stops after the first accepted ISBN, so one frame adds at most one book.
                    break;
                }
            }
        }

        /// <summary>
        /// A parseable ISBN is looked up; a 10- or 13-character string that fails parsing gets a
        /// "Wrong ISBN" toast titled with the text; any other length gets a length hint.
        /// </summary>
        void IHomePageListener.OnSearch(string str)
        {
            if(ISBN.TryParse(str, out ISBN isbn))
            {
                AddIsbn(isbn);

                _tracker.TrackEvent("EnterISBNmanual", "ISBN", isbn);
            }
            else if (str.Length == 10 || str.Length == 13)
            {
                _page!.ShowToast(str, null, "Wrong ISBN");
            }
            else
            {
                _page!.ShowToast(null, null, "Should be 10 or 13 digits");
            }
        }

        /// <summary>
        /// Called while typing; only a failed 13-character entry raises a toast, so an unparsed
        /// 10-character entry, which may be the start of a 13-digit one, stays silent.
        /// </summary>
        void IHomePageListener.OnTextChanged(string str)
        {
            if (ISBN.TryParse(str, out ISBN isbn))
            {
                AddIsbn(isbn);

                _tracker.TrackEvent("EnterISBNmanual", "ISBN", isbn);
            }
            else if (str.Length == 13)
            {
                _page!.ShowToast(str, null, "Wrong ISBN");
            }
        }

        void IHomePageListener.OpenProfile()
        {
            _state.CompleteWithOpenProfile();
        }

        void IHomePageListener.OpenCart()
        {
            _state.CompleteWithOpenCart();
        }

        /// <summary>
        /// The toast title is the ISBN value.
        /// </summary>
        public void Toast(ISBN isbn, string? message, string? error)
        {
            _page!.ShowToast(isbn.Value, message, error);
        }

        /// <summary>
        /// The cart is checked before the lookup and again afterwards against the returned ISBN13,
        /// because the cart can change during the awaits. The new item has quantity 1, New
        /// condition and US edition, and readyForBuying is true only when the cart is empty. A
        /// price under 0.01, such as 0.0, shows "not currently buying". The finally block clears
        /// Loading on every path, including the early return after the price await.
        /// </summary>
        private async void AddIsbn(ISBN isbn)
        {
            if (_cart.Contains(isbn.Value))
            {
                Toast(isbn, null, "Already added");
            }
            else
            {
                try
                {
                    _page!.Loading = true;
                    var desc = await _bookInfoService.SearchAsync(isbn.Value, _cart.Items.Count == 0);

                    if (desc.ErrorOrNull.IsNoInternetConnection())
                    {
                        // Setting NoInternet also makes OnBarcodeScanned drop further frames.
                        _page.NoInternet = true;
                    }
                    else if (desc.ErrorOrNull!=null)
                    {
                        Toast(isbn, null, desc.ErrorOrNull);
                    }
                    else if (_cart.Contains(desc.ISBN13))
                    {
                        Toast(isbn, null, "Already added");
                    }
                    else
                    {
                        bool readyForBuying = _cart.Items.Count == 0;
                        CartItem2 cartItem = new(desc.ISBN13, 1, ConditionTypes.New, EditionTypes.UsEdition, readyForBuying);

                        var (price, error) = await cartItem.GetPriceAsync2(_bookInfoService);
                        if (error != null)
                        {
                            Toast(isbn, null, error);
                        }
                        else if (price < 0.01)
                        {
                            Toast(isbn, null, "Sorry, not currently buying");
                        }
                        else if (_page.AutoAdding)
                        {
                            // Clears any open dialog, then checks the cart again after the price
                            // await before adding.
                            _page.ConfirmBookDialog = null;
                            if (_cart.Contains(cartItem.ISBN13)) return;
                            _cart.Add(cartItem);
                            _page.Loading = false;
                            UpdateCartInfo(true);
                            _tracker.TrackEvent("AddToCartFromQRReader");
                            _page.ShowBookAddedDialog(new BookViewModel(desc.ImageUrl, desc.Title, desc.ISBN13, desc.ISBN10, price));
                        }
                        else
                        {
                            _tracker.TrackEvent("AddToCartFromQRReaderOpened");
                            _page.ConfirmBookDialog = new BookViewModel(desc.ImageUrl, desc.Title, desc.ISBN13, desc.ISBN10, price);
                            _currentCartItem = cartItem;
                            // Resets the repeat filter so the same barcode can be scanned again
                            // once the dialog closes.
                            _lastScannedIsbn = null;
                        }
                    }
                }
                catch (Exception exc)
                {
                    CalroVioLoggerBuilder.Shared.Error(exc);
                }
                finally
                {
                    _page!.Loading = false;
                }
            }
        }

        /// <summary>
        /// Returns true at once without waiting for the answer; quitting happens later in
        /// QuitYesNo, and only on Yes.
        /// </summary>
        public override bool HardwareClose()
        {
            QuitYesNo();
            return true;
        }

        /// <summary>
        /// async void, so exceptions are caught and logged here instead of escaping.
        /// </summary>
        private async void QuitYesNo()
        {
            try
            {
                const string message = "Do you want to exit?", yes="Yes", no="No";
                if (await _servicesContainer.Alert.DisplayAlert("", message, yes, no))
                {
                    _servicesContainer.SystemActions.Quit();
                }
            }
            catch (Exception exc)
            {
                CalroVioLoggerBuilder.Shared.Error(exc);
            }
        }
    }
}
