/*
 * Backs the cart page: it wraps the cart, gives each cart item a cached row view model, and
 * recomputes the summary properties (unit count, price, the 100-unit limit warning, empty state)
 * whenever an item raises Changed. Work that calls the pricing service goes through
 * RunWithLoading. It shows a spinner, then rotating text messages after 5 seconds, and tracks
 * connectivity while it runs. Row dialogs first call PrepareForDialog, and the condition and
 * quantity handlers then act on that remembered row. Checkout waits for any quantity change still
 * in flight, then checks the unit limit and the minimum total before running the checkout
 * callback. Deinit removes the Changed handlers that the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Misalio.Misalio.Model.Requests;
using Misalio.Core;
using Misalio.Core.Models;
using Misalio.Core.Services;
using Misalio.Model;
using Misalio.Views;
using Microsoft.Maui.Controls;
using Services;
using Utils;

namespace Misalio.Pages2
{
    internal class CartPage2ViewModel: NotifyPropertyChanged
    {
        private readonly TrackerComponent _trackerComponent;
        private readonly ICart _cart;
        private readonly IBookInfoService _bookInfoService;
        private readonly IAlertService _alertService;
        private readonly Action _checkoutAction;
        private IEnumerable<object> _books;
        private bool _loading;
        /// <summary>
        /// Row and image heights used by HowToBuyBackInnerImageVisible; the scroll height starts at
        /// 536 until UpdateScrollViewHeight supplies the measured value.
        /// </summary>
        private const double _cartItemHeight = 161d;
        private const double _imageHowToHeight = 213d;
        private double _scrollViewHeight = 536d;
        /// <summary>
        /// Keyed by cart item, so each rebuild of Books reuses existing row view models instead of
        /// creating new ones and reloading their descriptions.
        /// </summary>
        private readonly Dictionary<CartItem2, CartPageItemViewModel> _booksViewModels = new();
        /// <summary>
        /// Close reuses the camera action, so closing the page also sets Loading and then runs the
        /// camera callback.
        /// </summary>
        public Action Close => OpenCameraAction;
        public Action OpenConditionInfo { get; }
        public Action OpenCameraAction { get; }
        public Action OpenHelpAction { get; }
        public Action OpenCheckoutAction { get; }
        public Action<object> ChangeConditionAction => OnChangeCondition;

        public Action<object> ChangeQuantityAction => OnChangeQuantity;

        public bool CartIsEmpty => _cart.Items.Count == 0;

        public bool CartIsNotEmpty => _cart.Items.Count > 0;

        public double TotalPrice { get; private set; }

        /// <summary>
        /// Counts units, not rows. A total of 1 gives "1 item, ", and up to 100 (including 0) gives
        /// "N items, ". Above 100 the number is left out, because RedCountStr then shows it, for
        /// example "120/100".
        /// </summary>
        public string TotalCountStr => TotalCount switch
        {
            1 => $"1 item, ",
            <=100 => $"{TotalCount} items, ",
            _ => $" items, "
        };

        public string RedCountStr =>TotalCount switch
        {
            <= 100 => "",
            _ => $"{TotalCount}/100"
        };

        /// <summary>
        /// Null within the limit. At 103 units it asks the user to remove 3 items.
        /// </summary>
        public string RedAlertStr => TotalCount switch
        {
            <= 100 => null,
            _ => $"Order limit of 100 items reached.\r\nPlease remove {TotalCount - 100} items and create a new order."
        };

        /// <summary>
        /// The 46-unit top margin makes room for the red alert banner that appears above 100 units.
        /// </summary>
        public Microsoft.Maui.Thickness RedAlertScrollViewMargin => TotalCount switch
        {
            <= 100 => new Microsoft.Maui.Thickness(0, 0, 0, 0),
            _ => new Microsoft.Maui.Thickness(0, 46, 0, 0),
        };

        /// <summary>
        /// Tests whether the rows overflow the space left after the image. With the defaults that
        /// space is 536 - 213 = 323: two rows (322) fit, three rows (483) do not.
        /// </summary>
        public bool HowToBuyBackInnerImageVisible =>
            _cart.Items.Count * _cartItemHeight > _scrollViewHeight- _imageHowToHeight;

        /// <summary>
        /// Sums item quantities, while CartIsEmpty and CartIsNotEmpty count distinct items.
        /// </summary>
        public int TotalCount => _cart.Items.Sum(it => it.Quantity);

        public int TotalCountSize => MenuViewModel.GetFontSize(TotalCount);

        public bool Loading
        {
            set => Setter(ref _loading, value);
            get => _loading;
        }

        public bool LoadingWithText
        {
            set => Setter(ref _loadingWithText, value);
            get => _loadingWithText;
        }

        public string TextForLoading
        {
            set => Setter(ref _textForLoading, value);
            get => _textForLoading;
        }

        public IEnumerable<object> Books
        {
            set => Setter(ref _books, value);
            get => _books;
        }

        /// <summary>
        /// Set by a row before it opens a condition or quantity dialog; OnChangeCondition and
        /// OnChangeQuantity do nothing while it is null.
        /// </summary>
        private CartPageItemViewModel _preparedForDialogBookViewModel;

        public CartPage2ViewModel(TrackerComponent trackerComponent,
            ICart cart, IBookInfoService bookInfoService,
            IAlertService alertService,
            Action openConditionInfo, Action checkoutAction, Action openCamera, Action openMyProfile)
        {
            _trackerComponent = trackerComponent;
            _cart = cart;
            _bookInfoService = bookInfoService;
            _alertService = alertService;
            _checkoutAction = checkoutAction;
            // Navigation callbacks are wrapped so the spinner is set and drawn before navigating;
            // the wrapper never clears Loading.
            OpenConditionInfo = EndActionWithLoading(openConditionInfo);
            OpenCheckoutAction = OnCheckout;
            OpenCameraAction = EndActionWithLoading(openCamera);
            OpenHelpAction = EndActionWithLoading(openMyProfile);

            // Only items present at construction are subscribed here; DeleteBook and Deinit detach
            // the handler.
            foreach (var item in _cart.Items)
            {
                item.Changed += CartItemOnChanged;
            }

            // InitAsync is async void, so the constructor does not wait for it and RaiseSummary
            // runs straight away.
            InitAsync();
            RaiseSummary();
        }

        private void CartItemOnChanged(string obj)
        {
            RaiseSummary();
        }

        public void Deinit()
        {
            foreach (var item in _cart.Items)
            {
                item.Changed -= CartItemOnChanged;
            }
        }

        private async void InitAsync()
        {
            // The first UpdateBooks shows the rows at once; the second runs after the total offer
            // has been fetched.
            UpdateBooks();
            await RunWithLoading(async () =>
            {
                TotalPrice = await _cart.GetTotalOffer(_bookInfoService);
                UpdateBooks();
                await MisalioApi.MinTotalSafeAsync();
                return 0;
            });
        }

        private async void OnCheckout()
        {
            await RunWithLoading(async () =>
            {
                try
                {
                    // Drops focus from the shared quantity entry. The code then awaits
                    // _changeQuantityTask so that a quantity change already in flight finishes
                    // before the totals are read.
                    QuantityPickerView.SharedEntry?.Unfocus();
                    QuantityPickerView.SharedEntry = null;

                    await ((_changeQuantityTask?.Task) ?? Task.CompletedTask);
                    
                    var totalQuantity = _cart.GetTotalQuantity();
                    // Units above 100 block checkout; at 105 units the alert asks the user to
                    // remove 5.
                    if (totalQuantity > 100)
                    {
                        _trackerComponent.TrackEvent("CheckoutButtonPressed",
                            "ItemsCount",
                            totalQuantity,
                            "success",
                            "false");

                        var extra = totalQuantity - 100;
                        await _alertService.DisplayAlert("",
                            $"Order limit of 100 items reached.\r\nPlease remove {extra} items and create \r\na new order.",
                            "OK");
                        return 0;
                    }

                    var minOffer = await MisalioApi.MinTotalSafeAsync();
                    // The cart's offer total must reach the server's minimum, or the user is told
                    // to keep scanning.
                    if (await _cart.GetTotalOffer(_bookInfoService) < minOffer)
                    {
                        _trackerComponent.TrackEvent("CheckoutButtonPressed",
                            "ItemsCount",
                            totalQuantity,
                            "success",
                            "false");

                        await _alertService.DisplayAlert("Keep scanning",
                            $"Please note min total price is ${minOffer:0.00}",
                            "OK");
                        return 0;
                    }

                    _trackerComponent.TrackEvent("CheckoutButtonPressed",
                        "ItemsCount",
                        _cart.GetTotalQuantity(),
                        "success",
                        "true");

                    // Runs inside RunWithLoading, so Loading and LoadingWithText are cleared only
                    // after the callback returns.
                    _checkoutAction();
                }
                catch (Exception e)
                {
                    // Any exception from the checks, the minimum lookup or the checkout callback
                    // is tracked as a failure and shown as an alert instead of propagating.
                    _trackerComponent.TrackEvent("CheckoutButtonPressed",
                        "ItemsCount",
                        _cart.GetTotalQuantity(),
                        "success",
                        "false");

                    await _alertService.DisplayAlert("Checkout", e.ExtractMessage(), "OK");
                }

                // RunWithLoading needs a result type, so every path returns a dummy 0.
                return 0;
            });
        }

        /// <summary>
        /// Accepts either a raw cart item or a row view model; any other object gives null.
        /// </summary>
        private CartItem2 ObjectToCartItem(object obj)
        {
            if(obj is CartItem2 ci)return ci;

            if (obj is CartPageItemViewModel vm) return vm.CartItem;

            return null;
        }

        private bool ObjectToCartItem(object obj, out CartItem2 result)
        {
            return (result = ObjectToCartItem(obj)) != null;
        }

        /// <summary>
        /// Creates and caches a row view model on the first request for an item.
        /// </summary>
        private CartPageItemViewModel GetBookViewModel(CartItem2 item)
        {
            if (!_booksViewModels.TryGetValue(item, out var result))
            {
                _booksViewModels[item] = result = new CartPageItemViewModel(item, this,
                    _trackerComponent, _bookInfoService);
            }

            return result;
        }

        internal void DeleteBook(CartItem2 book)
        {
            _trackerComponent.TrackEvent("ItemDeletedFromCart",
                "ISBN",
                book.ISBN13);

            // The cart is updated by ISBN13. The handler is detached so the removed item no longer
            // triggers summary refreshes, and Books is rebuilt without it.
            _cart.Remove(book.ISBN13);
            book.Changed -= CartItemOnChanged;
            RaiseSummary();
            UpdateBooks();
        }

        public void PrepareForDialog(CartPageItemViewModel bookViewModel)
        {
            _preparedForDialogBookViewModel = bookViewModel;
        }

        public List<string> ConditionList { get; } = new()
            { ConditionTypes.Acceptable.ToHumanString(), ConditionTypes.Good.ToHumanString(), ConditionTypes.New.ToHumanString() };

        /// <summary>
        /// Applies the chosen condition to the prepared row and then reprices it at its current
        /// quantity. If the service reports fewer units available, the quantity is lowered to that
        /// number, or to 1 when none are available. For example, quantity 5 with 3 available
        /// becomes 3.
        /// </summary>
        private async void OnChangeCondition(object obj)
        {
            var vm = _preparedForDialogBookViewModel;
            if (vm == null) return;

            vm.SetBookConditionAction?.Invoke(obj);
            var lastQuantity = vm.Quantity;

            // The price half of the tuple is not used; only the available quantity affects the
            // result.
            var (price, newQ) = await RunWithLoading(async () =>
            {
                return await GetPriceAsync(vm, lastQuantity);
            });

            if (lastQuantity > newQ)
            {
                if (newQ > 0) vm.SetBookQuantity(newQ);
                else vm.SetBookQuantity(1);
            }
        }

        private TaskCompletionSource _changeQuantityTask;
        /// <summary>
        /// Input that is not an integer is ignored. A value of 0 deletes the row straight away
        /// without a price call.
        /// </summary>
        private async void OnChangeQuantity(object obj)
        {
            var vm = _preparedForDialogBookViewModel;
            if (vm == null) return;

            if (obj.TryExtractInt(out var n))
            {
                if (n == 0)
                {
                    vm.SetBookQuantity(n);
                    return;
                }
            }
            else return;

            // OnCheckout awaits this source while the price lookup runs.
            _changeQuantityTask = new TaskCompletionSource();
            try
            {
                var (_, newQ) = await RunWithLoading(async () =>
                {
                    return await GetPriceAsync(vm, n);
                });

                // Caps the request at what the service returns. For example, asking for 8 with 5
                // available sets 5, and 0 available sets 1.
                if (n > newQ)
                {
                    n = newQ;
                }

                if (newQ == 0)
                {
                    n = 1;
                }

                vm.SetBookQuantity(n);
            }
            finally
            {
                // Completed in finally so checkout is released even if the price lookup throws.
                _changeQuantityTask.TrySetResult();
            }
        }

        public async Task<(double, int)> GetPriceAsync(CartPageItemViewModel vm, int n)
        {
            // The service returns price, available quantity and a third value; only the first two
            // are passed on.
            var (p, q, c) = await _bookInfoService.GetPriceAsync(vm.ISBN13, n,
                vm.CartItem.Condition, vm.CartItem.Edition, vm.CartItem.FirstInCart);
            return (p, q);
        }

        private void UpdateBooks()
        {
            Books = _cart.Items.Select(GetBookViewModel).ToList();
        }

        /// <summary>
        /// The total offer is awaited before any notification, so every bound property refreshes
        /// together with the new TotalPrice.
        /// </summary>
        private async void RaiseSummary()
        {
            TotalPrice = await _cart.GetTotalOffer(_bookInfoService);
            RaiseChanged(nameof(HowToBuyBackInnerImageVisible));
            RaiseChanged(nameof(CartIsNotEmpty));
            RaiseChanged(nameof(CartIsEmpty));
            RaiseChanged(nameof(TotalCount));
            RaiseChanged(nameof(TotalCountSize));
            RaiseChanged(nameof(TotalCountStr));
            RaiseChanged(nameof(RedCountStr));
            RaiseChanged(nameof(RedAlertStr));
            RaiseChanged(nameof(RedAlertScrollViewMargin));
            RaiseChanged(nameof(TotalPrice));
        }

        /// <summary>
        /// Sets Loading, waits one frame so the spinner can render, then runs the action.
        /// </summary>
        private Action EndActionWithLoading(Action action)
        {
            return async () =>
            {
                Loading = true;
                await Tasks.NextFrame();
                action();
            };
        }

        /// <summary>
        /// While func runs, connectivity changes update NoInternet through a subscription that is
        /// disposed afterwards. The finally block cancels the loading messages and clears both
        /// loading flags whether func succeeds or throws.
        /// </summary>
        public async Task<T> RunWithLoading<T>(Func<Task<T>> func)
        {
            var cts = new CancellationTokenSource();
            using var subs1 = InternetStatusMonitor.Online.Subscribe(online =>
            {
                NoInternet = !online;
            });

            try
            {
                StartLoadingStrategy(cts.Token);
                await Tasks.NextFrame();
                return await func();
            }
            finally
            {
                cts.Cancel();
                cts.Dispose();
                LoadingWithText = false;
                Loading = false;
            }
        }

        private static readonly string[] _loadingMessages = new[]
        {
            "Sending your request",
            "Checking ISBN demand...",
            "Just a moment...\r\nFinding the best deals",
            "Almost there...\r\nCalculating quotes",
        };

        private bool _loadingWithText;
        private string _textForLoading;
        private bool _noInternet;

        /// <summary>
        /// Shows the spinner for the first 5 seconds. If the work is still running, it switches to
        /// a text overlay that changes message every 10 seconds. Cancellation is checked only after
        /// each delay, so this loop can outlive the operation by up to one delay, while
        /// RunWithLoading clears the flags at once.
        /// </summary>
        private async void StartLoadingStrategy(CancellationToken token)
        {
            LoadingWithText = false;
            Loading = true;
            await Task.Delay(5_000);
            if (token.IsCancellationRequested) return;
            TextForLoading = _loadingMessages.First();
            LoadingWithText = true;
            Loading = false;

            while (true)
            {
                foreach (var tfl in _loadingMessages)
                {
                    TextForLoading = tfl;
                    await Task.Delay(10_000);
                    if(token.IsCancellationRequested)return;
                }
            }
        }

        /// <summary>
        /// Raises a change only when the new height makes the image's visibility flip.
        /// </summary>
        internal void UpdateScrollViewHeight(double height)
        {
            var prev = HowToBuyBackInnerImageVisible;
            _scrollViewHeight = height;
            if (prev != HowToBuyBackInnerImageVisible)
            {
                RaiseChanged(nameof(HowToBuyBackInnerImageVisible));
            }
        }

        public bool NoInternet
        {
            get => _noInternet;
            set => Setter(ref _noInternet, value);
        }

        /// <summary>
        /// Dismissing the no-internet notice just clears the flag; the next connectivity update
        /// inside RunWithLoading may set it again.
        /// </summary>
        public Action NoInternetClose => () => NoInternet = false;
    }
}
