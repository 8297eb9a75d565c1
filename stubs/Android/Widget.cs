// Stand-in for Mono.Android's Android.Widget: frame layouts, text views that measure text by a simple rule, edit texts.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget;

public class FrameLayout : ViewGroup
{
    public FrameLayout(Context? context) : base(context) { }

    protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(-1, -1);

    // WRAP_CONTENT: the largest child (its pixel size or measured size) plus padding.
    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        int w = 0, h = 0;
        for (int i = 0; i < ChildCount; i++)
        {
            var child = GetChildAt(i)!;
            var lp = child.LayoutParameters;
            if (child.Visibility == ViewStates.Gone || lp == null)
                continue;
            if (lp.Width == -2 || lp.Height == -2)
                child.Measure(0, 0);
            // Margins are not added to a child's size here, unlike Android's FrameLayout, which
            // adds each child's margins when it measures. Wrap-content children are also measured
            // with an unlimited spec (0), not one limited by this layout's spec.
            w = Math.Max(w, lp.Width >= 0 ? lp.Width : lp.Width == -2 ? child.MeasuredWidth : 0);
            h = Math.Max(h, lp.Height >= 0 ? lp.Height : lp.Height == -2 ? child.MeasuredHeight : 0);
        }
        SetMeasuredDimension(ResolveSize(w + PaddingLeft + PaddingRight, widthMeasureSpec), ResolveSize(h + PaddingTop + PaddingBottom, heightMeasureSpec));
    }

    public new class LayoutParams(int width, int height) : MarginLayoutParams(width, height);
}

// Scrolls through ScrollY only; its child is measured without a height limit.
public class ScrollView : FrameLayout
{
    public ScrollView(Context? context) : base(context) { }
    internal override int ChildHeightSpec(int parentHeight) => 0;
}

public class AbsoluteLayout : ViewGroup
{
    public AbsoluteLayout(Context? context) : base(context) { }
}

// Measures text by a simple rule: each character is half the text size wide, each line 1.2 text sizes high.
public class TextView : View
{
    private string _text = "";
    private float _textSize;

    public TextView(Context? context) : base(context) => SetTextSize(ComplexUnitType.Sp, 14);

    private float Density => Context?.Resources?.DisplayMetrics?.Density ?? 1f;

    public event EventHandler<TextChangedEventArgs>? TextChanged;
    public event EventHandler<AfterTextChangedEventArgs>? AfterTextChanged;
    public event EventHandler<EditorActionEventArgs>? EditorAction;

    public string? Text
    {
        get => _text;
        set => ReplaceText(value ?? "", 0, _text.Length, true);
    }

    public string? Hint { get; set; }
    public Color CurrentTextColor { get; private set; } = Color.Black;
    public Color CurrentHintTextColor { get; private set; } = Color.Black;
    public Typeface? Typeface { get; private set; }
    public InputTypes InputType { get; set; } = InputTypes.ClassText;
    public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
    public int MaxLines { get; private set; } = int.MaxValue;
    public TextUtils.TruncateAt? Ellipsize { get; set; }
    public int SelectionStart { get; private protected set; } = -1;
    public int SelectionEnd { get; private protected set; } = -1;

    // Pixels; the setter takes scaled pixels (sp).
    public float TextSize
    {
        get => _textSize;
        set => SetTextSize(ComplexUnitType.Sp, value);
    }

    public void SetTextSize(ComplexUnitType unit, float size)
    {
        _textSize = unit == ComplexUnitType.Px ? size : unit == ComplexUnitType.Dip ? size * Density
            : size * Density * (Context?.Resources?.Configuration?.FontScale ?? 1f);
        RequestLayout();
    }

    public void SetTextColor(Color color) => CurrentTextColor = color;
    public void SetHintTextColor(Color color) => CurrentHintTextColor = color;
    public void SetMaxLines(int maxLines) { MaxLines = maxLines; RequestLayout(); }
    public void SetSingleLine(bool singleLine) => SetMaxLines(singleLine ? 1 : int.MaxValue);
    /// <summary>
    /// The style argument is ignored, so only the typeface is stored; Android's TextView applies
    /// the style, faking bold or italic when the typeface lacks it.
    /// </summary>
    public void SetTypeface(Typeface? tf, [GeneratedEnum] TypefaceStyle style) => Typeface = tf;

    public virtual void OnEditorAction([GeneratedEnum] ImeAction actionCode)
        => EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode, null));

    protected virtual void OnSelectionChanged(int selStart, int selEnd) { }

    private protected void ReplaceText(string newText, int start, int before, bool setText)
    {
        var after = newText.Length - (_text.Length - before);
        _text = newText;
        if (setText)
            OnTextSet();
        TextChanged?.Invoke(this, new TextChangedEventArgs(newText, start, before, after));
        AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new Editable(newText)));
        RequestLayout();
    }

    private protected virtual void OnTextSet() { }
    private protected void RaiseSelectionChanged() => OnSelectionChanged(SelectionStart, SelectionEnd);

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        var lines = (_text.Length == 0 ? Hint ?? "" : _text).Split('\n');
        // With the default 14 sp at density 1 (TextSize 14 px), "abc" with no padding gives a
        // width of ceil(3 * 0.5 * 14) = 21 px and a height of ceil(1 * 1.2 * 14) = 17 px.
        var w = (int)Math.Ceiling(lines.Max(l => l.Length) * 0.5f * TextSize) + PaddingLeft + PaddingRight;
        var h = (int)Math.Ceiling(Math.Min(lines.Length, MaxLines) * 1.2f * TextSize) + PaddingTop + PaddingBottom;
        SetMeasuredDimension(ResolveSize(w, widthMeasureSpec), ResolveSize(h, heightMeasureSpec));
    }

    public class EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent? e) : EventArgs
    {
        public bool Handled { get; set; } = handled;
        public ImeAction ActionId { get; } = actionId;
        public KeyEvent? Event { get; } = e;
    }
}

// Setting Text puts the cursor at 0. Typing (key events, see KeyEvent) inserts at the cursor and moves it;
// Del deletes; Enter adds a line when multi-line, else is the Done editor action. A tap focuses it, cursor at the end.
public class EditText : TextView
{
    public EditText(Context? context) : base(context)
    {
        Focusable = Clickable = true;
        SelectionStart = SelectionEnd = 0;
    }

    public void SetSelection(int index) => SetSelection(index, index);

    public void SetSelection(int start, int stop)
    {
        // Out-of-range indexes are clamped to the text here; Android's EditText throws
        // IndexOutOfBoundsException for them.
        start = Math.Clamp(start, 0, Text!.Length);
        stop = Math.Clamp(stop, 0, Text.Length);
        if (start == SelectionStart && stop == SelectionEnd)
            return;
        (SelectionStart, SelectionEnd) = (start, stop);
        RaiseSelectionChanged();
    }

    public void SelectAll() => SetSelection(0, Text!.Length);

    private protected override void OnTextSet()
    {
        (SelectionStart, SelectionEnd) = (0, 0);
        RaiseSelectionChanged();
    }

    public override bool OnTouchEvent(MotionEvent? e)
    {
        if (e?.Action == MotionEventActions.Up && Enabled && RequestFocus())
            SetSelection(Text!.Length);
        return true;
    }

    public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent? e)
    {
        int a = Math.Min(SelectionStart, SelectionEnd), b = Math.Max(SelectionStart, SelectionEnd);
        if (keyCode == Keycode.Del)
            Insert(a == b ? Math.Max(0, a - 1) : a, b, "");
        else if (keyCode == Keycode.Enter && (InputType & InputTypes.TextFlagMultiLine) == 0)
            OnEditorAction(ImeAction.Done);
        else if (keyCode == Keycode.Enter)
            Insert(a, b, "\n");
        else if (e?.UnicodeChar is > 0 and var c)
            Insert(a, b, ((char)c).ToString());
        else
            return false;
        return true;
    }

    public override bool OnKeyMultiple([GeneratedEnum] Keycode keyCode, int repeatCount, KeyEvent? e)
    {
        if (e?.Characters is not { } characters)
            return false;
        Insert(Math.Min(SelectionStart, SelectionEnd), Math.Max(SelectionStart, SelectionEnd), characters);
        return true;
    }

    private void Insert(int start, int end, string s)
    {
        if (start == end && s.Length == 0)
            return;
        ReplaceText(Text![..start] + s + Text[end..], start, end - start, false);
        SetSelection(start + s.Length);
    }
}

public class Button : TextView
{
    public Button(Context? context) : base(context) => Clickable = true;
}
