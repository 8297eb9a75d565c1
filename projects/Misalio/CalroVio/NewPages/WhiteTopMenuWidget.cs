/*
 * Builds a white top bar that sits under the device safe area. It holds a white body, plus a title
 * text and a 44-unit square back button placed at safeAreaTop. A five-unit shadow is drawn beneath
 * the 44-unit content row.
 */
using CalroVio;
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages;

internal class WhiteTopMenuWidget : OverflowWidget
{
    public const float ContentHeight = 44;
    public const float ShadowHeight = 5;
    public bool BackButtonVisible
    {
        get => _button.Visible;
        set => _button.Visible = value;
    }

    readonly ButtonWidget _button;

    public WhiteTopMenuWidget(
        ImageRepository imageRepository,
        string title,
        float safeAreaTop,
        Action backAction)
    {
        // The body stops ShadowHeight above the bottom, so the shadow strips below it are not
        // painted over in white.
        var bodyWidget = new BorderWidget
        {
            FillColor = (255, 255, 255),
            LayoutParams = new LayoutOpt { Bottom = ShadowHeight }
        };
        var titleWidget = new TextWidget
        {
            Text = title,
            TextColor = (0, 0, 0),
            FontSize = 17,
            Font = imageRepository.OpenSans600,
            LayoutParams = new LayoutParams().WithHeight(ContentHeight).WithTop(safeAreaTop),
        };
        _button = new ButtonWidget
        {
            Icon = imageRepository.GetImage("view_arrow_back.png"),
            IconSize = (24, 24),
            LayoutParams = new LayoutParams().WithSize(ContentHeight, ContentHeight).WithLeft(0).WithTop(safeAreaTop),
            ClickAction = backAction,
        };
        // The five translucent strips share the same top but grow from 1 to 5 high. The row just
        // under the content is covered five times and the lowest row once, which gives a shadow
        // that fades downward.
        var shadow1Widget = new BorderWidget() { FillColor = (0, 0, 0, 8), LayoutParams = new LayoutParams().WithHeight(1).WithTop(safeAreaTop + ContentHeight) };
        var shadow2Widget = new BorderWidget() { FillColor = (0, 0, 0, 8), LayoutParams = new LayoutParams().WithHeight(2).WithTop(safeAreaTop + ContentHeight) };
        var shadow3Widget = new BorderWidget() { FillColor = (0, 0, 0, 8), LayoutParams = new LayoutParams().WithHeight(3).WithTop(safeAreaTop + ContentHeight) };
        var shadow4Widget = new BorderWidget() { FillColor = (0, 0, 0, 8), LayoutParams = new LayoutParams().WithHeight(4).WithTop(safeAreaTop + ContentHeight) };
        var shadow5Widget = new BorderWidget() { FillColor = (0, 0, 0, 8), LayoutParams = new LayoutParams().WithHeight(5).WithTop(safeAreaTop + ContentHeight) };

        // The total height is safe area plus content plus shadow. For example, a safeAreaTop of 20
        // gives 20 + 44 + 5 = 69.
        LayoutParams = new LayoutParams()
            .WithHeight(safeAreaTop + ContentHeight + ShadowHeight)
            .WithTop(0)
            .WithBottom(-ShadowHeight);
        Widgets = (bodyWidget, titleWidget, _button, (shadow1Widget, shadow2Widget, shadow3Widget, shadow4Widget, shadow5Widget));
    }
}
