/*
 * Builds a popup made of a full-size fill layer and a card that stacks a bold title over a
 * multiline message, with a 30×30 close image in the card's top-right corner. The whole tree hangs
 * off one outer OverflowWidget, exposed through the overridden Widget property, which
 * WebPageWidget adds next to its content. A click gesture on that outer widget hides it, and
 * nothing in this class shows it again.
 */
using Misalio;
using Widgets.Ext;
using Widgets.Core;

namespace CalroVio.NewPages;

internal class ExtensionController
{
    /// <summary>
    /// Never assigned in this base type, so it returns null unless a subclass overrides it;
    /// WebPageController passes it on with extension?.Widget.
    /// </summary>
    public virtual AWidget Widget { get; }
}

internal class PopupExtensionController : ExtensionController
{
    private readonly OverflowWidget _widget;

    public override AWidget Widget => _widget;

    public PopupExtensionController(
        ImageRepository imageRepository,
        string title,
        string message)
    {
        var shadow = new BorderWidget
        {
            FillColor = (0, 0, 0, 89),
        };
        var border = new BorderWidget
        {
            FillColor = (255, 255, 255),
            Radius = 6,
        };
        var title1 = new TextWidget
        {
            Text = title,
            TextColor = 0x52BEFF.ToRgbaColor(),
            Font = imageRepository.Bold,
            LayoutParams = new LayoutParams()
                .WithHeight(30),
        };
        var message1 = new TextWidget
        {
            Text = message,
            Multiline = true,
            LayoutParams = new LayoutParams()
                .WithHeight(44),
        };
        var stack1 = new VerticalStackWidget
        {
            Padding = 12,
            Spacing = 6,
            Widgets = (title1, message1),
        };
        var close1 = new ImageWidget
        {
            Image = imageRepository.GetImage("close_dialog_cross.png"),
            LayoutParams = new LayoutParams()
                .WithTop(12)
                .WithRight(12)
                .WithSize(30, 30),
        };
        // The card sits 15 from each side and 215 from the top; its height is read from
        // stack1.Height once, here, when the layout params are built.
        var overflow1 = new OverflowWidget
        {
            Widgets = (border, stack1, close1),
            LayoutParams = new LayoutParams()
                .WithLeft(15)
                .WithRight(15)
                .WithTop(215)
                .WithHeight(stack1.Height),
        };
        _widget = new OverflowWidget
        {
            Widgets = (shadow, overflow1),
            Gestures =
            {
                new SimpleClickGesture(() =>
                {
                    // _widget is read when the click fires, after the constructor has assigned it;
                    // because the gesture sits on the outer widget, hiding it removes the fill
                    // layer and the card together.
                    _widget.Visible = false;
                }),
            },
        };
    }
}
