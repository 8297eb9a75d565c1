// Stand-in for .NET MAUI Controls: the element tree, visual elements, views, gestures and commands.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

public abstract class Element : BindableObject
{
    Element _parent;
    VisualElement _focused;
    bool _styled;

    public string StyleId { get; set; }

    public Element Parent
    {
        get => _parent;
        set
        {
            if (ReferenceEquals(_parent, value))
                return;
            _parent = value;
            if (value != null)
                InheritContext(value.BindingContext);
            OnPropertyChanged();
            Attach();
        }
    }

    internal virtual IEnumerable<Element> LogicalKids => Enumerable.Empty<Element>();

    internal Element Root
    {
        get
        {
            var root = this;
            while (root._parent != null)
                root = root._parent;
            return root;
        }
    }

    internal VisualElement FocusedElement
    {
        get => Root._focused;
        set => Root._focused = value;
    }

    internal Element FindTemplatedParent()
    {
        for (var e = this; e._parent != null; e = e._parent)
        {
            if (e._parent is TemplatedView owner && ReferenceEquals(owner.TemplateRoot, e))
                return owner;
        }
        return null;
    }

    void Attach()
    {
        ApplyImplicitStyle();
        RefreshRelativeBindings();
        foreach (var kid in LogicalKids.ToArray())
            kid.Attach();
    }

    void ApplyImplicitStyle()
    {
        if (_styled || Root is not Application app)
            return;
        _styled = true;
        // Only Application.Resources is searched, and only a style whose TargetType is exactly
        // this element's type applies, once per element. MAUI also looks through each ancestor's
        // Resources and applies styles with ApplyToDerivedTypes to subclasses.
        if (app.Resources.TryGetValue(GetType().FullName, out var found) && found is Style style && style.TargetType == GetType())
        {
            foreach (var setter in style.Setters)
                SetValueCore(setter.Property, setter.Value, Origin.Style);
        }
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        foreach (var kid in LogicalKids.ToArray())
            kid.InheritContext(BindingContext);
    }

    internal static void Reparent(BindableObject owner, object oldValue, object newValue)
    {
        if (oldValue is Element old && ReferenceEquals(old.Parent, owner))
            old.Parent = null;
        if (newValue is Element added)
            added.Parent = (Element)owner;
    }
}

sealed class ChildList<T> : Collection<T>
{
    readonly Element _owner;

    public ChildList(Element owner) => _owner = owner;

    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        Element.Reparent(_owner, null, item);
    }

    protected override void SetItem(int index, T item)
    {
        var old = this[index];
        base.SetItem(index, item);
        Element.Reparent(_owner, old, item);
    }

    protected override void RemoveItem(int index)
    {
        var old = this[index];
        base.RemoveItem(index);
        Element.Reparent(_owner, old, null);
    }

    protected override void ClearItems()
    {
        var old = this.ToArray();
        base.ClearItems();
        foreach (var item in old)
            Element.Reparent(_owner, item, null);
    }
}

public interface INavigation
{
    Task<Page> PopAsync();
}

public class NavigableElement : Element
{
    sealed class NoStackNavigation : INavigation
    {
        public Task<Page> PopAsync() => Task.FromResult<Page>(null);
    }

    INavigation _navigation;

    public INavigation Navigation => _navigation ??= new NoStackNavigation();
}

public class FocusEventArgs : EventArgs
{
    public FocusEventArgs(VisualElement visualElement, bool isFocused)
    {
        VisualElement = visualElement;
        IsFocused = isFocused;
    }

    public VisualElement VisualElement { get; }
    public bool IsFocused { get; }
}

public class VisualElement : NavigableElement
{
    public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
    public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
    public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
    public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
    public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
    public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement));

    public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
    public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
    public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
    public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
    public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }

    public bool IsFocused { get; private set; }

    public event EventHandler<FocusEventArgs> Focused;
    public event EventHandler<FocusEventArgs> Unfocused;

    public bool Focus()
    {
        if (IsFocused)
            return true;
        if (!IsEnabled || !IsVisible)
            return false;
        FocusedElement?.Unfocus();
        FocusedElement = this;
        ChangeFocus(true);
        return true;
    }

    public void Unfocus()
    {
        if (!IsFocused)
            return;
        if (ReferenceEquals(FocusedElement, this))
            FocusedElement = null;
        ChangeFocus(false);
    }

    void ChangeFocus(bool focused)
    {
        IsFocused = focused;
        OnPropertyChanged(nameof(IsFocused));
        (focused ? Focused : Unfocused)?.Invoke(this, new FocusEventArgs(this, focused));
    }

    /// <summary>
    /// No platform measuring happens: the result is WidthRequest and HeightRequest as they stand,
    /// so -1 each when unset. MAUI measures through the element's handler.
    /// </summary>
    protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint) =>
        new SizeRequest(new Size(WidthRequest, HeightRequest));
}

public struct LayoutOptions
{
    readonly string _name;

    LayoutOptions(string name) => _name = name;

    public static readonly LayoutOptions Start = new LayoutOptions(nameof(Start));
    public static readonly LayoutOptions Center = new LayoutOptions(nameof(Center));
    public static readonly LayoutOptions End = new LayoutOptions(nameof(End));
    public static readonly LayoutOptions Fill = new LayoutOptions(nameof(Fill));

    public override string ToString() => _name ?? nameof(Fill);
}

public abstract class View : VisualElement, IView
{
    public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
    public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
    public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

    protected View() => GestureRecognizers = new ChildList<IGestureRecognizer>(this);

    public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
    public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
    public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
    public IList<IGestureRecognizer> GestureRecognizers { get; }

    internal override IEnumerable<Element> LogicalKids => GestureRecognizers.OfType<Element>();
}

public interface IGestureRecognizer : INotifyPropertyChanged { }

public class GestureRecognizer : Element, IGestureRecognizer { }

public sealed class TapGestureRecognizer : GestureRecognizer
{
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer));

    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

    // What the platform calls when the user taps the view carrying this recognizer.
    public void SendTapped(View sender)
    {
        if (sender == null)
            throw new ArgumentNullException(nameof(sender));
        // Only the command runs. There is no Tapped event and no tap count, unlike MAUI's
        // recognizer, which also raises Tapped.
        var command = Command;
        var parameter = CommandParameter;
        if (command != null && command.CanExecute(parameter))
            command.Execute(parameter);
    }
}

public class Command : ICommand
{
    readonly Action<object> _execute;
    readonly Func<object, bool> _canExecute;

    public Command(Action<object> execute) => _execute = execute ?? throw new ArgumentNullException(nameof(execute));

    public Command(Action execute) : this(execute == null ? null : new Action<object>(_ => execute())) { }

    public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) =>
        _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));

    public Command(Action execute, Func<bool> canExecute)
        : this(execute == null ? null : new Action<object>(_ => execute()),
            canExecute == null ? null : new Func<object, bool>(_ => canExecute())) { }

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

    public void Execute(object parameter) => _execute(parameter);

    public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}

public sealed class Command<T> : Command
{
    /// <summary>
    /// The parameter is cast straight to T, so one of another type throws InvalidCastException.
    /// MAUI's Command&lt;T&gt; checks the type first, giving false from CanExecute and doing
    /// nothing in Execute.
    /// </summary>
    public Command(Action<T> execute)
        : base(execute == null ? null : new Action<object>(o => execute((T)o))) { }

    public Command(Action<T> execute, Func<T, bool> canExecute)
        : base(execute == null ? null : new Action<object>(o => execute((T)o)),
            canExecute == null ? null : new Func<object, bool>(o => canExecute((T)o))) { }
}

public static class Device
{
    public const string iOS = "iOS";
    public const string Android = "Android";

    /// <summary>
    /// This is fixed at Android on every device, whereas MAUI reports the platform the app actually
    /// runs on.
    /// </summary>
    public static string RuntimePlatform => Android;
}
