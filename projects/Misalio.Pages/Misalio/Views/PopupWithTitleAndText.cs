/*
 * Carries two bindable strings, Title and Text, for its content to display; the class adds no
 * layout or behaviour of its own beyond them.
 */
using Microsoft.Maui.Controls;

namespace Misalio.Views;

public class PopupWithTitleAndText : ContentView
{
    /// <summary>
    /// Both properties default to null and bind one way, from the source into the view.
    /// </summary>
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        nameof(Title), typeof(string), typeof(PopupWithTitleAndText), default(string), BindingMode.OneWay);

    public static readonly BindableProperty TextProperty = BindableProperty.Create(
        nameof(Text), typeof(string), typeof(PopupWithTitleAndText), default(string), BindingMode.OneWay);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
}
