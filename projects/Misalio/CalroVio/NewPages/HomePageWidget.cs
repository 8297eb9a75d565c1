/*
 * Builds the scan screen: a camera view overlaid with the ISBN input, quick-key panel, help text,
 * auto-add checkbox, confirmation dialog, added panel and toast, framed by top and bottom menus
 * plus the inherited loading and no-internet layers. It holds no ISBN logic; each user action goes
 * to Listener through a small forwarding method, and null-conditional calls drop events while no
 * listener is set. Size changes switch between a camera layout and a keyboard layout. The toast
 * and added panel hide themselves after 2.5 seconds unless their token has been cancelled.
 */
using Misalio;
using Microsoft.Maui.Controls.Compatibility;
using Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using Widgets;
using Widgets.Camera;
using Widgets.Core;
using Widgets.Ext;
using static Widgets.Core.WidgetUtils;
using Color = Widgets.Core.RgbaColor;

namespace CalroVio.NewPages
{
    class HomePageWidget : DefaultPageWidgetBase
    {
        private readonly TopMenuWidget _topMenu;
        private readonly BottomMenuWidget _bottomMenu;
        private readonly CameraVisorWidget _camera;
        private readonly HorizontalGridWidget _keyboardPanel;
        private readonly NoCameraPermissionWidget _noPermissions;
        private readonly IsbnInputWidget _input;
        private readonly AddedPanelWidget _addedPanel;
        private readonly BookDialogWidget _bookDialog;
        private readonly ToastWidget _toast;
        private readonly TextWidget _help;
        private readonly CheckboxWidget _autoAdding;

        private readonly IPlatformInfo _platformInfo;

        /// <summary>
        /// Set by the controller in its object initializer right after construction; every
        /// forwarder tolerates null.
        /// </summary>
        public IHomePageListener? Listener;

        public HomePageWidget(TorlaToContainer servicesContainer) : base(servicesContainer.ImageRepository)
        {
            _platformInfo = servicesContainer.PlatformInfo;
            var img = servicesContainer.ImageRepository;

            _camera = new CameraVisorWidget(img, _platformInfo);
            // Every camera frame result goes to OnBarcodeScanned and then to the listener.
            _camera.FrameValue.Add(OnBarcodeScanned);

            // Quick keys insert "978", the ISBN-13 prefix, and "X", the ISBN-10 check character,
            // at the cursor through IsbnInputWidget.EnterText.
            ButtonWidget button1 = new ButtonWidget()
            {
                Text = "978",
                Font = img.OpenSans600,
                FontSize = 16,
                BorderFillColor = Color.White,
                BorderRadius = 6
            };
            button1.Command.Add(Key978Pressed);

            ButtonWidget button2 = new ButtonWidget()
            {
                Text = "X",
                Font = img.OpenSans600,
                FontSize = 16,
                BorderFillColor = Color.White,
                BorderRadius = 6,
            };
            button2.Command.Add(KeyXPressed);

            _keyboardPanel = new HorizontalGridWidget
            {
                Spacing = 8,
                LayoutParams = new LayoutParams().WithBottom(16).WithHeight(46).WithLeft(15).WithRight(15),
                Widgets = new AWidget[] { button1, button2 }
            };

            // Cleaned text changes go to OnTextChanged, the search button to OnSearch.
            _input = new IsbnInputWidget(img, it => Listener?.OnTextChanged(it), it => Listener?.OnSearch(it))
            {
                LayoutParams = new LayoutParams().WithLeft(15).WithRight(15).WithTop(22).WithHeight(40)
            };

            _addedPanel = new AddedPanelWidget(img) { Visible = false };

            _bookDialog = new BookDialogWidget(img, OnBookConfirmed, OnBookConfirmationCancelled) { Visible = false };

            _toast = new ToastWidget(img) { Visible = false };

            _help = new TextWidget()
            {
                Text = "Scan the barcode or ISBN to get an instant quote",
                TextSize = 14,
                TextColor = new Color(255, 255, 255),
                LayoutParams = new LayoutParams().WithHeight(25).WithBottom(139)
            };

            _autoAdding = new CheckboxWidget(img, "Auto add to cart", OnAutoAddToCartChanged);
            _autoAdding.LayoutParams = _autoAdding.LayoutParams.WithBottom(94);

            _noPermissions = new NoCameraPermissionWidget(img, OpenSettings);

            // A tap on the panel clears input focus. The panel's top edge sits below the top menu
            // plus the safe-area inset, and its bottom is offset by the bottom inset; both are
            // reduced by 6.
            var mainPanel = new OverflowWidget
            {
                Gestures = { new SimpleClickGesture(() => _input.Focused = false) },
                Widgets = new AWidget[]
                {
                    _camera,
                    _noPermissions,
                    _input,
                    _keyboardPanel,
                    _help,
                    _autoAdding,
                    _bookDialog,
                    _addedPanel,
                    _toast,
                },
                LayoutParams = new LayoutParams().
                    WithTop(TopMenuWidget.ContentHeight + (float)_platformInfo.SafeAreaInsetsTop - 6).
                    WithBottom((float)_platformInfo.SafeAreaInsetsBottom - 6)
            };

            _topMenu = new TopMenuWidget(img, _platformInfo, "Scan ISBN", OnTorchChanged, OpenCart);
            _bottomMenu = new BottomMenuWidget(img, _platformInfo, null, OpenCart, OpenProfile);

            Widgets = new AWidget[] { mainPanel, _topMenu, _bottomMenu, _loading, _noInternet };

            // The layout mode is chosen from the page size each time it changes.
            SizeValue.Subscribe(OnSizeChanged);
        }

        /// <summary>
        /// Zero sizes are ignored. A page taller than 85% of the screen gets the camera layout; a
        /// shorter one is treated as having the keyboard open. Example: screen height 800 gives
        /// 680; a height of 700 shows menus, help and checkbox, while 400 shows the quick-key panel
        /// instead.
        /// </summary>
        private void OnSizeChanged(Vector2 size)
        {
            if (size.X == 0f || size.Y == 0f)
            {
                return;
            }

            double minHeight = _platformInfo.ScreenHeight * 0.85;
            if (size.Y > minHeight)
            {
                _bottomMenu.Visible = true;
                _help.Visible = true;
                _autoAdding.Visible = true;
                _keyboardPanel.Visible = false;
                _camera.HasKeyboard = false;
            }
            else
            {
                _bottomMenu.Visible = false;
                _help.Visible = false;
                _autoAdding.Visible = false;
                _keyboardPanel.Visible = true;
                _camera.HasKeyboard = true;
            }
        }

        private void KeyXPressed()
        {
            _input.EnterText("X");
        }

        private void Key978Pressed()
        {
            _input.EnterText("978");
        }

        /// <summary>
        /// Flips the torch first, then reports the new state.
        /// </summary>
        private void OnTorchChanged()
        {
            _camera.Torch = !_camera.Torch;
            Listener?.OnTorchChanged(_camera.Torch);
        }

        private void OpenSettings()
        {
            Listener?.OpenSettings();
        }

        private void OnAutoAddToCartChanged(bool v)
        {
            Listener?.OnAutoAddToCartChanged(v);
        }

        private void OnBarcodeScanned(FrameResult result)
        {
            Listener?.OnBarcodeScanned(result);
        }

        private void OnBookConfirmed(ISBN isbn)
        {
            Listener?.OnBookConfirmed(isbn);
        }

        private void OnBookConfirmationCancelled()
        {
            Listener?.OnBookConfirmationCancelled();
        }

        private void OpenProfile()
        {
            Listener?.OpenProfile();
        }

        private void OpenCart()
        {
            Listener?.OpenCart();
        }

        public string? ISBN
        {
            get => _input.Text;
            set => _input.Text = value;
        }

        /// <summary>
        /// The top menu gets count and price; the bottom menu only the count.
        /// </summary>
        public void UpdateCartInfo(int count, double price, bool animated)
        {
            _topMenu.UpdateCart(count, price, animated);
            _bottomMenu.CartInfo = count;
        }

        public bool AutoAdding { get => _autoAdding.Checked; set => _autoAdding.Checked = value; }

        public bool NoCameraPermissions { get => _noPermissions.Visible; set => _noPermissions.Visible = value; }

        private CancellationTokenSource? _bookAddedCts;

        /// <summary>
        /// Each call takes a fresh token from NewCts on _bookAddedCts; after 2.5 seconds the panel
        /// hides only if that token was not cancelled.
        /// </summary>
        public async void ShowBookAddedDialog(BookViewModel value)
        {
            CancellationToken token = Utils.Tasks.NewCts(ref _bookAddedCts).Token;
            _addedPanel.Info = value;
            _addedPanel.Visible = true;

            await Task.Delay(2500);
            if (token.IsCancellationRequested) return;

            _addedPanel.Visible = false;
        }

        /// <summary>
        /// Setting null hides the dialog and non-null shows it with that book; the controller
        /// treats non-null as "dialog open" and ignores scans meanwhile.
        /// </summary>
        public BookViewModel? ConfirmBookDialog
        {
            get { return _bookDialog.Info; }
            set
            {
                _bookDialog.Info = value;
                _bookDialog.Visible = value != null;
            }
        }

        private CancellationTokenSource? _toastCts;

        /// <summary>
        /// Same timing as ShowBookAddedDialog, with its own token source in _toastCts.
        /// </summary>
        public async void ShowToast(string? title, string? message, string? error)
        {
            CancellationToken token = Utils.Tasks.NewCts(ref _toastCts).Token;
            _toast.Set(title, message, error);
            _toast.Visible = true;

            await Task.Delay(2500);
            if (token.IsCancellationRequested) return;

            _toast.Visible = false;
        }
    }
}
