// Stand-in for .NET MAUI Controls: the layout base of templated views and the scroll view.

namespace Microsoft.Maui.Controls.Compatibility;

public abstract class Layout : View
{
    public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));

    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
}
