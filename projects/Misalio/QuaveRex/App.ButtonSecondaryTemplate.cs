/*
 * Builds, in code, the control template for a secondary button and returns it as a grid. Four
 * columns put the icon and caption in the two middle columns, with flexible columns on both sides.
 * A bordered frame, a pressed overlay and a tap area each span all four columns. Every dynamic
 * value comes from the templated parent through bindings: IconSize, Icon, Text, InTappedEffect and
 * AnimatedCommand. Children are added in drawing order, so each one is drawn over the ones before
 * it.
 */
namespace QuaveRex {
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;
    #nullable enable
    public partial class App : Microsoft.Maui.Controls.Application {
        /// <summary>
        /// Each call creates a new, separate tree, so each templated button gets its own elements
        /// and bindings.
        /// </summary>
        private object LoadDataTemplate() {
            Microsoft.Maui.Controls.Grid grid = new Microsoft.Maui.Controls.Grid();
            Misalio.ColumnsExtension columns = new Misalio.ColumnsExtension();
            // The four slash-separated entries match the ColumnSpan of 4 used below. The two star
            // columns on the outside share the leftover width, which keeps the icon (column 1) and
            // caption (column 2) centred.
            columns.Source = "*/auto/auto/*";
            // ProvideValue is called with no service provider, and its result becomes the grid's
            // column definitions.
            grid.SetValue(Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty, columns.ProvideValue(null!));
            grid.SetValue(Microsoft.Maui.Controls.Grid.PaddingProperty, new Microsoft.Maui.Thickness(0d));
            Misalio.Views.CssView frame = new Misalio.Views.CssView();
            frame.SetValue(Microsoft.Maui.Controls.Grid.ColumnSpanProperty, 4);
            frame.SetValue(Utils.ImageUtils.CssProperty, "margin:5px;border:2px solid #52beff;border-radius:6px;");
            // The -5 grid margin works together with the 5px margin in the CSS on this frame.
            frame.SetValue(Microsoft.Maui.Controls.Grid.MarginProperty, new Microsoft.Maui.Thickness(-5d));
            grid.Children.Add(frame);
            Microsoft.Maui.Controls.Image icon = new Microsoft.Maui.Controls.Image();
            icon.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
            // Width and height both bind to the same IconSize, so the icon is always square.
            icon.SetBinding(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, new Microsoft.Maui.Controls.Binding("IconSize", source: Microsoft.Maui.Controls.RelativeBindingSource.TemplatedParent));
            icon.SetBinding(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, new Microsoft.Maui.Controls.Binding("IconSize", source: Microsoft.Maui.Controls.RelativeBindingSource.TemplatedParent));
            icon.SetBinding(Utils.ImageUtils.ResourceProperty, new Microsoft.Maui.Controls.Binding("Icon", source: Microsoft.Maui.Controls.RelativeBindingSource.TemplatedParent));
            icon.SetValue(Microsoft.Maui.Controls.Grid.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            icon.SetValue(Microsoft.Maui.Controls.Grid.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            icon.SetValue(Microsoft.Maui.Controls.Grid.MarginProperty, new Microsoft.Maui.Thickness(0d, 0d, 0d, 0d));
            grid.Children.Add(icon);
            Microsoft.Maui.Controls.Label caption = new Microsoft.Maui.Controls.Label();
            caption.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 2);
            caption.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("Text", source: Microsoft.Maui.Controls.RelativeBindingSource.TemplatedParent));
            // The components equal 82/255, 190/255 and 255/255, so the caption uses the same
            // colour as the #52beff border.
            caption.SetValue(Microsoft.Maui.Controls.Label.TextColorProperty, new Microsoft.Maui.Graphics.Color(0.32156864f, 0.74509805f, 1f, 1f));
            caption.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, 16d);
            caption.SetValue(Microsoft.Maui.Controls.Grid.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            caption.SetValue(Microsoft.Maui.Controls.Grid.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
            caption.SetValue(Microsoft.Maui.Controls.Grid.MarginProperty, new Microsoft.Maui.Thickness(0d, 0d, 0d, 0d));
            grid.Children.Add(caption);
            Misalio.Views.CssView pressedOverlay = new Misalio.Views.CssView();
            pressedOverlay.SetValue(Microsoft.Maui.Controls.Grid.ColumnSpanProperty, 4);
            pressedOverlay.SetValue(Utils.ImageUtils.CssProperty, "background:#20000000;border-radius:6px;");
            // The overlay shows only while the parent's InTappedEffect is true, which gives
            // visible press feedback.
            pressedOverlay.SetBinding(Microsoft.Maui.Controls.Grid.IsVisibleProperty, new Microsoft.Maui.Controls.Binding("InTappedEffect", source: Microsoft.Maui.Controls.RelativeBindingSource.TemplatedParent));
            grid.Children.Add(pressedOverlay);
            // The tap area is added last so it lies on top of everything else and catches taps
            // across the whole button width.
            Microsoft.Maui.Controls.BoxView tapArea = new Microsoft.Maui.Controls.BoxView();
            tapArea.SetValue(Microsoft.Maui.Controls.Grid.ColumnSpanProperty, 4);
            Microsoft.Maui.Controls.TapGestureRecognizer tapGesture = new Microsoft.Maui.Controls.TapGestureRecognizer();
            // A tap runs the parent's AnimatedCommand.
            tapGesture.SetBinding(Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, new Microsoft.Maui.Controls.Binding("AnimatedCommand", source: Microsoft.Maui.Controls.RelativeBindingSource.TemplatedParent));
            tapArea.GestureRecognizers.Add(tapGesture);
            grid.Children.Add(tapArea);
            return grid;
        }
    }
}
