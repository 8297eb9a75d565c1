// Stand-in for Mono.Android's Android.Views (View, ViewGroup, Window): a plain view tree that lays out at once and dispatches touch and keys as Android does.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;

namespace Android.Views;

public interface IViewParent : IJavaObject
{
    IViewParent? Parent { get; }
    void RequestLayout();
}

public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = int.MinValue }

// Layout: a view's size follows its LayoutParameters at once (when they are set, when the view is added to a
// parent, when the parent is laid out): pixels as given, MATCH_PARENT (-1) the parent's inner size, WRAP_CONTENT
// (-2) the measured size. Layout(l, t, r, b) sets the bounds directly. A size change calls OnSizeChanged.
// Post runs its action at once on the caller's thread; PostDelayed after the delay on a thread-pool timer.
public class View : Java.Lang.Object
{
    private ViewGroup.LayoutParams? _layoutParams;
    private View? _focused; // on the root of the tree: its focused view
    private float _translationX, _translationY;
    private int _scrollY;

    public View(Context? context) => Context = context;

    public Context? Context { get; }
    public int Id { get; set; } = -1;
    public IViewParent? Parent { get; internal set; }
    public int Left { get; private set; }
    public int Top { get; private set; }
    public int Right { get; private set; }
    public int Bottom { get; private set; }
    public int Width => Right - Left;
    public int Height => Bottom - Top;
    public int MeasuredWidth { get; private set; }
    public int MeasuredHeight { get; private set; }
    public int PaddingLeft { get; private set; }
    public int PaddingTop { get; private set; }
    public int PaddingRight { get; private set; }
    public int PaddingBottom { get; private set; }
    public ViewStates Visibility { get; set; }
    public bool Clickable { get; set; }
    public bool LongClickable { get; set; }
    public bool Focusable { get; set; }
    public bool Enabled { get; set; } = true;
    public bool IsFocused { get; private set; }
    public Drawable? Background { get; set; }
    public LayerType LayerType { get; private set; }
    /// <summary>
    /// Always null here, even for a view in a window; Android gives the window's token once the
    /// view is attached.
    /// </summary>
    public IBinder? WindowToken => null;
    /// <summary>
    /// A new insets object each time, all zero; Android gives null for a detached view and the real
    /// system insets otherwise.
    /// </summary>
    public WindowInsets? RootWindowInsets => new();
    internal IOnTouchListener? TouchListener { get; private set; }

    public event EventHandler? Click;
    public event EventHandler<KeyEventArgs>? KeyPress;
    public event EventHandler<FocusChangeEventArgs>? FocusChange;
    public event EventHandler<LayoutChangeEventArgs>? LayoutChange;

    public ViewGroup.LayoutParams? LayoutParameters
    {
        get => _layoutParams;
        set
        {
            _layoutParams = value;
            RequestLayout();
        }
    }

    public float GetX() => Left + _translationX;
    public float GetY() => Top + _translationY;
    public void SetX(float x) => _translationX = x - Left;
    public void SetY(float y) => _translationY = y - Top;

    public int ScrollY
    {
        get => _scrollY;
        set
        {
            var old = _scrollY;
            _scrollY = value;
            if (old != value)
                OnScrollChanged(0, value, 0, old);
        }
    }

    public void SetPadding(int left, int top, int right, int bottom)
    {
        (PaddingLeft, PaddingTop, PaddingRight, PaddingBottom) = (left, top, right, bottom);
        RequestLayout();
    }

    public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
    public virtual void SetLayerType(LayerType layerType, Paint? paint) => LayerType = layerType;
    public void SetOnTouchListener(IOnTouchListener? l) => TouchListener = l;
    /// <summary>
    /// Always true and nothing is felt; Android answers whether feedback was performed.
    /// </summary>
    public virtual bool PerformHapticFeedback(FeedbackConstants feedbackConstant) => true;
    /// <summary>
    /// Does nothing, and OnDraw is never called here; Android schedules a redraw.
    /// </summary>
    public void Invalidate() { }
    public View? FindViewById(int id) => id == Id ? this : FindChildById(id);
    private protected virtual View? FindChildById(int id) => null;

    public void GetWindowVisibleDisplayFrame(Rect outRect)
    {
        // The whole screen from the display metrics, e.g. 720 x 1280 by default; Android leaves
        // out the status bar and any shown keyboard.
        var metrics = Context?.Resources?.DisplayMetrics;
        outRect.Set(0, 0, metrics?.WidthPixels ?? 0, metrics?.HeightPixels ?? 0);
    }

    public bool Post(Action action)
    {
        action();
        return true;
    }

    public bool PostDelayed(Action action, long delayMillis)
    {
        Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => action());
        return true;
    }

    public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

    /// <summary>
    /// Differs from Android for AtMost: ResolveSize gives min(0, spec size) = 0 here, so with an
    /// AtMost 360 spec the view measures 0, where Android's default size takes the spec's 360.
    /// </summary>
    protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        => SetMeasuredDimension(ResolveSize(0, widthMeasureSpec), ResolveSize(0, heightMeasureSpec));

    protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) => (MeasuredWidth, MeasuredHeight) = (measuredWidth, measuredHeight);

    protected static int ResolveSize(int size, int measureSpec) => MeasureSpec.GetMode(measureSpec) switch
    {
        MeasureSpecMode.Exactly => MeasureSpec.GetSize(measureSpec),
        MeasureSpecMode.AtMost => Math.Min(size, MeasureSpec.GetSize(measureSpec)),
        _ => size,
    };

    public void Layout(int l, int t, int r, int b)
    {
        int oldL = Left, oldT = Top, oldR = Right, oldB = Bottom;
        (Left, Top, Right, Bottom) = (l, t, r, b);
        if (r - l != oldR - oldL || b - t != oldB - oldT)
        {
            OnSizeChanged(r - l, b - t, oldR - oldL, oldB - oldT);
            if (Parent is ViewGroup p && p.LayoutParameters is { Width: -2 } or { Height: -2 })
                p.RequestLayout();
        }
        var changed = l != oldL || t != oldT || r != oldR || b != oldB;
        OnLayout(changed, l, t, r, b);
        if (changed)
            LayoutChange?.Invoke(this, new LayoutChangeEventArgs());
    }

    // Lays the view out at once by the rule above.
    public virtual void RequestLayout()
    {
        var parent = Parent as ViewGroup;
        if (_layoutParams == null && parent == null)
            return;
        int pw = parent == null ? 0 : Math.Max(0, parent.Width - parent.PaddingLeft - parent.PaddingRight);
        int ph = parent == null ? 0 : Math.Max(0, parent.Height - parent.PaddingTop - parent.PaddingBottom);
        int w = _layoutParams?.Width ?? -1, h = _layoutParams?.Height ?? -1;
        if (w == -2 || h == -2)
        {
            var mode = parent == null ? MeasureSpecMode.Unspecified : MeasureSpecMode.AtMost;
            Measure(MeasureSpec.MakeMeasureSpec(pw, mode), parent?.ChildHeightSpec(ph) ?? 0);
            w = w == -2 ? MeasuredWidth : w;
            h = h == -2 ? MeasuredHeight : h;
        }
        // Each view sits at its parent's top-left padding corner, with no margin or gravity,
        // unlike Android's layouts. E.g. a 720 x 1280 parent with padding 10 all round and a
        // MATCH_PARENT child gives bounds (10, 10, 710, 1270).
        int l = parent?.PaddingLeft ?? 0, t = parent?.PaddingTop ?? 0;
        Layout(l, t, l + (w == -1 ? pw : w), t + (h == -1 ? ph : h));
    }

    protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
    protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
    protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }
    protected virtual void OnDraw(Canvas canvas) { }

    // The touch listener, then OnTouchEvent. (ViewGroup first offers it to the child under the point.)
    public virtual bool DispatchTouchEvent(MotionEvent? e)
    {
        if (e == null)
            return false;
        return TouchListener != null && Enabled && TouchListener.OnTouch(this, e) || OnTouchEvent(e);
    }

    // A clickable view takes the whole gesture and clicks on Up.
    public virtual bool OnTouchEvent(MotionEvent? e)
    {
        // Clicks on any Up, even one outside the view, and never performs a long click; Android
        // clicks only when the finger lifts while the view is still pressed.
        if (!Clickable && !LongClickable)
            return false;
        if (e?.Action == MotionEventActions.Up && Enabled)
            PerformClick();
        return true;
    }

    public virtual bool PerformClick()
    {
        Click?.Invoke(this, EventArgs.Empty);
        return Click != null;
    }

    // One focused view per view tree (the tree of the view's root).
    public virtual bool RequestFocus()
    {
        if (!Focusable || Visibility != ViewStates.Visible)
            return false;
        var root = Root;
        var old = root._focused;
        if (old != this)
        {
            root._focused = this;
            old?.SetFocused(false);
            SetFocused(true);
        }
        return true;
    }

    public virtual void ClearFocus()
    {
        if (!IsFocused)
            return;
        if (Root._focused == this)
            Root._focused = null;
        SetFocused(false);
    }

    private View Root => Parent is View p ? p.Root : this;

    private bool IsAncestorOf(View? v) => v != null && (v == this || IsAncestorOf(v.Parent as View));

    internal void ClearFocusOnRemoval(View oldParent)
    {
        var root = oldParent.Root;
        if (IsAncestorOf(root._focused))
        {
            root._focused!.SetFocused(false);
            root._focused = null;
        }
    }

    private void SetFocused(bool value)
    {
        IsFocused = value;
        FocusChange?.Invoke(this, new FocusChangeEventArgs(true, value));
    }

    // The focused view of a ViewGroup's tree gets the event; then the KeyPress listeners, then OnKeyDown / OnKeyUp / OnKeyMultiple.
    public virtual bool DispatchKeyEvent(KeyEvent? e)
    {
        if (e == null)
            return false;
        if (this is ViewGroup && Root._focused is { } f && f != this && IsAncestorOf(f))
            return f.DispatchKeyEvent(e);
        if (KeyPress != null)
        {
            var args = new KeyEventArgs(true, e.KeyCode, e);
            KeyPress(this, args);
            if (args.Handled)
                return true;
        }
        // The repeat count is always 1 for OnKeyMultiple here; Android passes the event's own
        // repeat count.
        return e.Action switch
        {
            KeyEventActions.Down => OnKeyDown(e.KeyCode, e),
            KeyEventActions.Up => OnKeyUp(e.KeyCode, e),
            _ => OnKeyMultiple(e.KeyCode, 1, e),
        };
    }

    public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent? e) => false;
    public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent? e) => false;
    public virtual bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent? e) => false;

    public interface IOnTouchListener : IJavaObject
    {
        bool OnTouch(View? v, MotionEvent? e);
    }

    public static class MeasureSpec
    {
        private const int ModeMask = unchecked((int)0xC0000000);
        public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
        public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
        public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
    }

    public class KeyEventArgs(bool handled, Keycode keyCode, KeyEvent? e) : EventArgs
    {
        public bool Handled { get; set; } = handled;
        public Keycode KeyCode { get; } = keyCode;
        public KeyEvent? Event { get; } = e;
    }

    public class FocusChangeEventArgs(bool handled, bool hasFocus) : EventArgs
    {
        public bool Handled { get; set; } = handled;
        public bool HasFocus { get; } = hasFocus;
    }

    public class LayoutChangeEventArgs : EventArgs { }
}

public abstract class ViewGroup : View, IViewParent
{
    private readonly List<View> _children = new();
    private View? _touchTarget;

    protected ViewGroup(Context? context) : base(context) { }

    public int ChildCount => _children.Count;
    public View? GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

    // Appended last (drawn and touched on top); gets the default layout parameters if it has none.
    public virtual void AddView(View? child) => AddView(child, -1);

    // At index (-1: appended last).
    public virtual void AddView(View? child, int index)
    {
        ArgumentNullException.ThrowIfNull(child);
        if (child.Parent != null)
            throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
        _children.Insert(index < 0 ? _children.Count : index, child);
        child.Parent = this;
        if (child.LayoutParameters == null)
            child.LayoutParameters = GenerateDefaultLayoutParams();
        else
            child.RequestLayout();
    }

    public void RemoveView(View? view)
    {
        if (view != null && _children.Remove(view))
            Detach(view);
    }

    public void RemoveAllViews()
    {
        var children = _children.ToArray();
        _children.Clear();
        Array.ForEach(children, Detach);
    }

    private void Detach(View child)
    {
        child.ClearFocusOnRemoval(this);
        child.Parent = null;
        if (_touchTarget == child)
            _touchTarget = null;
    }

    protected virtual LayoutParams GenerateDefaultLayoutParams() => new(-2, -2);
    internal virtual int ChildHeightSpec(int parentHeight) => MeasureSpec.MakeMeasureSpec(parentHeight, MeasureSpecMode.AtMost);

    protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
    {
        foreach (var child in _children.ToArray())
            child.RequestLayout();
    }

    private protected override View? FindChildById(int id)
    {
        foreach (var child in _children)
            if (child.FindViewById(id) is { } found)
                return found;
        return null;
    }

    public virtual bool OnInterceptTouchEvent(MotionEvent? ev) => false;

    // Down goes to the visible child under the point, top-most first, in the child's coordinates; the child that
    // takes it gets the rest of the gesture (Cancel if this group intercepts). Otherwise the group's own handling.
    public override bool DispatchTouchEvent(MotionEvent? e)
    {
        if (e == null)
            return false;
        if (e.Action == MotionEventActions.Down)
        {
            _touchTarget = null;
            // OnInterceptTouchEvent is asked again before each child is tried, where Android asks
            // it once per event.
            for (int i = _children.Count - 1; i >= 0 && !OnInterceptTouchEvent(e); i--)
            {
                var child = _children[i];
                float x = e.GetX() - child.GetX(), y = e.GetY() + ScrollY - child.GetY();
                if (child.Visibility == ViewStates.Visible && x >= 0 && y >= 0 && x < child.Width && y < child.Height && DispatchToChild(child, e))
                {
                    _touchTarget = child;
                    return true;
                }
            }
            return base.DispatchTouchEvent(e);
        }
        if (_touchTarget is not { } target)
            return base.DispatchTouchEvent(e);
        if (e.Action is MotionEventActions.Up or MotionEventActions.Cancel)
            _touchTarget = null;
        if (!OnInterceptTouchEvent(e))
            return DispatchToChild(target, e);
        _touchTarget = null;
        var cancel = MotionEvent.Obtain(e);
        cancel.Action = MotionEventActions.Cancel;
        DispatchToChild(target, cancel);
        return true;
    }

    private bool DispatchToChild(View child, MotionEvent e)
    {
        float dx = -child.GetX(), dy = ScrollY - child.GetY();
        e.OffsetLocation(dx, dy);
        try
        {
            return child.DispatchTouchEvent(e);
        }
        finally
        {
            e.OffsetLocation(-dx, -dy);
        }
    }

    public class LayoutParams(int width, int height) : Java.Lang.Object
    {
        public const int MatchParent = -1;
        public const int WrapContent = -2;
        public int Width { get; set; } = width;
        public int Height { get; set; } = height;
    }

    public class MarginLayoutParams(int width, int height) : LayoutParams(width, height);
}

public class ContextThemeWrapper : ContextWrapper
{
    public ContextThemeWrapper() : base(null) { }
}

// An activity's window: a decor view laid out at the screen size, holding the content frame (Android.Resource.Id.Content).
public class Window : Java.Lang.Object
{
    private readonly Android.Widget.FrameLayout _decor, _content;

    internal Window(Context context)
    {
        _decor = new Android.Widget.FrameLayout(context);
        _content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
        var metrics = context.Resources!.DisplayMetrics!;
        _decor.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
        _decor.AddView(_content);
    }

    public View DecorView => _decor;
    public WindowManagerLayoutParams? Attributes { get; } = new();

    public View? FindViewById(int id) => _decor.FindViewById(id);
    public void AddFlags(WindowManagerFlags flags) => Attributes!.Flags |= flags;
    public void ClearFlags(WindowManagerFlags flags) => Attributes!.Flags &= ~flags;

    public void SetContentView(View? view)
    {
        _content.RemoveAllViews();
        if (view != null)
            _content.AddView(view);
    }
}

public class WindowManagerLayoutParams : ViewGroup.LayoutParams
{
    public WindowManagerLayoutParams() : base(-1, -1) { }
    public WindowManagerFlags Flags { get; set; }
}

public class WindowInsets : Java.Lang.Object
{
    public int SystemWindowInsetBottom { get; init; }
    public int StableInsetBottom { get; init; }
}

public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
public enum LayerType { None = 0, Software = 1, Hardware = 2 }
public enum FeedbackConstants { KeyboardTap = 3 }

[Flags]
public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80, Start = 8388611 }

[Flags]
public enum WindowManagerFlags { KeepScreenOn = 0x80, TranslucentStatus = 0x4000000 }

[Flags]
public enum SoftInput { AdjustResize = 0x10, AdjustPan = 0x20 }
