// Stand-in for .NET MAUI Controls: the Microsoft.Maui primitives the pages use.
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui;

/// <summary>
/// IView has no members here, unlike MAUI's IView, which declares the layout and appearance members
/// every view implements.
/// </summary>
public interface IView { }

public struct Thickness
{
    public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
    public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
    public Thickness(double left, double top, double right, double bottom)
    {
        Left = left; Top = top; Right = right; Bottom = bottom;
    }

    public double Left { get; set; }
    public double Top { get; set; }
    public double Right { get; set; }
    public double Bottom { get; set; }

    public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
}

public enum GridUnitType { Absolute, Star, Auto }

public struct GridLength
{
    public GridLength(double value) : this(value, GridUnitType.Absolute) { }
    public GridLength(double value, GridUnitType type)
    {
        if (value < 0 || double.IsNaN(value))
            throw new System.ArgumentException("value must be >= 0", nameof(value));
        Value = value; GridUnitType = type;
    }

    public double Value { get; }
    public GridUnitType GridUnitType { get; }
    public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
    public static GridLength Star => new GridLength(1, GridUnitType.Star);
}

public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }

[System.Flags]
public enum FontAttributes { None = 0, Bold = 1 << 0, Italic = 1 << 1 }

public enum TextAlignment { Start, Center, End }

public class Keyboard
{
    readonly string _name;
    internal Keyboard(string name) => _name = name;

    public static Keyboard Default { get; } = new Keyboard(nameof(Default));
    public static Keyboard Numeric { get; } = new Keyboard(nameof(Numeric));
    public static Keyboard Email { get; } = new Keyboard(nameof(Email));
    public static Keyboard Telephone { get; } = new Keyboard(nameof(Telephone));
    public override string ToString() => _name;
}

public struct SizeRequest
{
    public SizeRequest(Size request) : this(request, request) { }
    public SizeRequest(Size request, Size minimum)
    {
        Request = request; Minimum = minimum;
    }

    public Size Request { get; set; }
    public Size Minimum { get; set; }
}
