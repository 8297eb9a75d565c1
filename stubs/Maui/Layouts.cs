// Stand-in for .NET MAUI Controls: layouts, scroll view and templated views; they keep their children and values.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Maui.Controls;

/// <summary>
/// Children are only kept and parented. Nothing measures or arranges them, whereas MAUI layouts
/// size and place them through a layout manager.
/// </summary>
[ContentProperty(nameof(Children))]
public abstract class Layout : View
{
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));

    protected Layout() => Children = new ChildList<IView>(this);

    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public IList<IView> Children { get; }

    internal override IEnumerable<Element> LogicalKids => base.LogicalKids.Concat(Children.OfType<Element>());
}

public abstract class StackBase : Layout
{
    public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackBase), 0d);

    public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
}

public enum StackOrientation { Vertical, Horizontal }

public class StackLayout : StackBase
{
    public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);

    public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
}

public class Grid : Layout
{
    /// <summary>
    /// These attached values are stored and nothing else. No child is placed by row, column or
    /// span, and neither spacing nor definitions affect any size here.
    /// </summary>
    public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
    public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
    public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
    public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
    public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid),
        defaultValueCreator: _ => new RowDefinitionCollection());
    public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid),
        defaultValueCreator: _ => new ColumnDefinitionCollection());
    public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 0d);

    public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
    public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
    public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

    public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
    public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
    public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
    public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
}

public class DefinitionCollection<T> : Collection<T> { }

public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition> { }

public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition> { }

public sealed class RowDefinition : BindableObject
{
    public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);

    public RowDefinition() { }
    public RowDefinition(GridLength height) => Height = height;

    public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
}

public sealed class ColumnDefinition : BindableObject
{
    public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

    public ColumnDefinition() { }
    public ColumnDefinition(GridLength width) => Width = width;

    public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
}

[ContentProperty(nameof(Content))]
public class ScrollView : Compatibility.Layout
{
    public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);

    View _content;

    public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

    public View Content
    {
        get => _content;
        set
        {
            if (ReferenceEquals(_content, value))
                return;
            var old = _content;
            _content = value;
            Reparent(this, old, value);
            OnPropertyChanged();
        }
    }

    internal override IEnumerable<Element> LogicalKids => _content == null ? base.LogicalKids : base.LogicalKids.Append(_content);
}

// A control whose look is its ControlTemplate, instantiated once per control when the template is set.
public class TemplatedView : Compatibility.Layout
{
    public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate), typeof(TemplatedView),
        propertyChanged: (b, o, n) => ((TemplatedView)b).ApplyTemplate((ControlTemplate)n));

    public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }

    internal Element TemplateRoot { get; private set; }

    internal virtual void ApplyTemplate(ControlTemplate template)
    {
        var old = TemplateRoot;
        TemplateRoot = template?.CreateContent() as Element;
        Reparent(this, old, TemplateRoot);
    }

    internal override IEnumerable<Element> LogicalKids => TemplateRoot == null ? base.LogicalKids : base.LogicalKids.Append(TemplateRoot);
}

[ContentProperty(nameof(Content))]
public class ContentView : TemplatedView
{
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView),
        propertyChanged: (b, o, n) => ((ContentView)b).ContentChanged((View)o, (View)n));

    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

    void ContentChanged(View old, View content)
    {
        if (TemplateRoot == null)
            Reparent(this, old, content);
        else if (old != null && ReferenceEquals(old.Parent, this))
            old.Parent = null;
    }

    internal override void ApplyTemplate(ControlTemplate template)
    {
        base.ApplyTemplate(template);
        if (TemplateRoot == null && Content != null)
            Content.Parent = this;
    }

    internal override IEnumerable<Element> LogicalKids =>
        TemplateRoot != null || Content == null ? base.LogicalKids : base.LogicalKids.Append(Content);
}

// Shows the Content of the templated control whose template holds it.
public class ContentPresenter : Compatibility.Layout
{
    public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPresenter),
        propertyChanged: Reparent);

    public ContentPresenter() =>
        SetBinding(ContentProperty, new Binding(nameof(ContentView.Content), source: RelativeBindingSource.TemplatedParent));

    public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

    internal override IEnumerable<Element> LogicalKids => Content == null ? base.LogicalKids : base.LogicalKids.Append(Content);
}
