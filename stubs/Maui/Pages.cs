// Stand-in for .NET MAUI Controls: pages and the application.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.Maui.Controls;

public class Page : VisualElement
{
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

    bool _shown;

    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

    public event EventHandler Appearing;
    public event EventHandler Disappearing;

    protected virtual void OnAppearing() { }

    protected virtual void OnDisappearing() { }

    protected virtual bool OnBackButtonPressed() => false;

    public void SendAppearing()
    {
        if (_shown)
            return;
        _shown = true;
        OnAppearing();
        Appearing?.Invoke(this, EventArgs.Empty);
    }

    public void SendDisappearing()
    {
        if (!_shown)
            return;
        _shown = false;
        OnDisappearing();
        Disappearing?.Invoke(this, EventArgs.Empty);
    }

    // What the platform calls on the hardware back key; true when the page handled it.
    public bool SendBackButtonPressed() => OnBackButtonPressed();
}

public class TemplatedPage : Page { }

[ContentProperty(nameof(Content))]
public class ContentPage : TemplatedPage
{
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage),
        propertyChanged: Reparent);

    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

    internal override IEnumerable<Element> LogicalKids => Content == null ? base.LogicalKids : base.LogicalKids.Append(Content);
}

public interface IConfigPlatform { }

public interface IConfigElement<out T> where T : Element
{
    T Element { get; }
}

public interface IPlatformElementConfiguration<out TPlatform, out TElement> : IConfigElement<TElement>
    where TPlatform : IConfigPlatform where TElement : Element { }

sealed class PlatformElementConfiguration<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement>
    where TPlatform : IConfigPlatform where TElement : Element
{
    public PlatformElementConfiguration(TElement element) => Element = element;

    public TElement Element { get; }
}

public class Application : Element
{
    ResourceDictionary _resources;
    Page _mainPage;

    public Application() => Current = this;

    public static Application Current { get; set; }

    public ResourceDictionary Resources
    {
        get => _resources ??= new ResourceDictionary();
        set
        {
            _resources = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The value is only stored and nothing reacts to it. In MAUI, setting it switches the app's
    /// theme and can raise RequestedThemeChanged.
    /// </summary>
    public AppTheme UserAppTheme { get; set; }

    // Setting it shows the page as the window's content: the old page disappears, the new one appears.
    public Page MainPage
    {
        get => _mainPage;
        set
        {
            if (ReferenceEquals(_mainPage, value))
                return;
            var old = _mainPage;
            _mainPage = value;
            old?.SendDisappearing();
            if (value != null)
                value.Parent = this;
            OnPropertyChanged();
            value?.SendAppearing();
        }
    }

    public IPlatformElementConfiguration<T, Application> On<T>() where T : IConfigPlatform =>
        new PlatformElementConfiguration<T, Application>(this);

    internal override IEnumerable<Element> LogicalKids => _mainPage == null ? base.LogicalKids : base.LogicalKids.Append(_mainPage);
}
