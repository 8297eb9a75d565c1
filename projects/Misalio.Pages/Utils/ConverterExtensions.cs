/*
 * Value converters usable both from code and as XAML markup extensions: ProvideValue returns the
 * instance itself, so the extension is the converter. Each converts in one direction only, because
 * ConvertBack throws NotSupportedException.
 */
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Utils;

// {utils:ToCommand} and the others: a markup extension that is its own converter.
public abstract class ConverterExtension : IMarkupExtension, IValueConverter
{
    public object ProvideValue(IServiceProvider serviceProvider) => this;

    public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

public class ToCommandExtension : ConverterExtension
{
    /// <summary>
    /// Action and Action&lt;object&gt; become Commands; anything else, including null, gives null.
    /// </summary>
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
    {
        Action action => new Command(action),
        Action<object> action => new Command(action),
        _ => null,
    };
}

public class InvertBoolExtension : ConverterExtension
{
    /// <summary>
    /// Only a boxed true gives false; null and non-bool values give true.
    /// </summary>
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is not true;
}

public class NullToFalseExtension : ConverterExtension
{
    /// <summary>
    /// Any non-null value, false included, gives true.
    /// </summary>
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;
}

public class NullToTrueExtension : ConverterExtension
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null;
}
