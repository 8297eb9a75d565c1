/*
 * Composes a button from three child widgets in Widgets: a border, a canvas drawing the icon, and
 * a text. Each size change lays out all three, with the icon centred at IconSize, or filling the
 * button when none is set. A tap through SimpleClickGesture runs ClickAction and then fires
 * Command. PressGesture shifts the children down by one unit while a finger is down or moving.
 * Text and border properties pass straight through to the children.
 */
using System;
using System.Collections.Generic;

namespace Widgets.Core {
    /// <summary>A border, an icon and a text; a tap runs ClickAction and fires Command.</summary>
    public class ButtonWidget : ContainerWidget {
        private readonly BorderWidget _border = new BorderWidget();
        private readonly CanvasWidget _icon = new CanvasWidget();
        private readonly TextWidget _text = new TextWidget();

        public readonly BindableValue<IImage?> IconValue = new BindableValue<IImage?>(null);
        public readonly BindableValue<Vector2> IconSizeValue = new BindableValue<Vector2>();
        public readonly BindableValue<bool> AnimateInteractionsValue = new BindableValue<bool>(true);
        public readonly Callback Command = new Callback();

        public ButtonWidget() {
            _icon.OnVisualFunc = DrawIcon;
            // The three widgets become one ImmutableList in this order: border first, then icon,
            // then text.
            Widgets = (_border, _icon, _text);
            Gestures.Add(new PressGesture(this));
            Gestures.Add(new SimpleClickGesture(Click));

            // Subscribe also lays the children out once now; IconSizeValue uses Changed only,
            // since that first layout already read it.
            SizeValue.Subscribe(LayoutChildren);
            IconSizeValue.Changed += LayoutChildren;
            // A new icon only needs the canvas redrawn, not a new layout.
            IconValue.Changed += _icon.InvalidateVisual;
        }

        public Action? ClickAction { get; set; }

        public BindableValue<RgbaColor> TextColorValue => _text.TextColorValue;
        public BindableValue<RgbaColor> BorderFillColorValue => _border.FillColorValue;
        public BindableValue<RgbaColor> BorderStrokeColorValue => _border.StrokeColorValue;
        public BindableValue<double> BorderStrokeThicknessValue => _border.StrokeThicknessValue;

        public string Text {
            get => _text.Text;
            set => _text.Text = value;
        }

        public RgbaColor TextColor {
            get => _text.TextColor;
            set => _text.TextColor = value;
        }

        public float TextSize {
            get => _text.TextSize;
            set => _text.TextSize = value;
        }

        public float FontSize {
            get => _text.FontSize;
            set => _text.FontSize = value;
        }

        public IFont? Font {
            get => _text.Font;
            set => _text.Font = value;
        }

        public IImage? Icon {
            get => IconValue.Value;
            set => IconValue.Value = value;
        }

        /// <summary>The icon's size, centred; none fills the button.</summary>
        public Vector2 IconSize {
            get => IconSizeValue.Value;
            set => IconSizeValue.Value = value;
        }

        public RgbaColor BorderFillColor {
            get => _border.FillColor;
            set => _border.FillColor = value;
        }

        public float BorderRadius {
            get => _border.Radius;
            set => _border.Radius = value;
        }

        public bool AnimateInteractions {
            get => AnimateInteractionsValue.Value;
            set => AnimateInteractionsValue.Value = value;
        }

        private void Click() {
            ClickAction?.Invoke();
            Command.Fire();
        }

        private void LayoutChildren() {
            _border.Size = Size;
            _text.Size = Size;
            // Example: Size (100, 40) with IconSize (24, 24) puts the icon at (38, 8); with
            // IconSize left at (0, 0), the icon sits at (0, 0) at full size.
            var iconSize = IconSize == default ? Size : IconSize;
            _icon.Position = ((Width - iconSize.X) / 2, (Height - iconSize.Y) / 2);
            _icon.Size = iconSize;
        }

        private IEnumerable<AVisualUnit> DrawIcon(double width, double height) {
            if (Icon != null)
                yield return new ImageUnit { Width = width, Height = height, Image = Icon };
        }

        /// <summary>Sinks the button a little while the finger is on it.</summary>
        private class PressGesture : AGesture {
            private const float Shift = 1;

            private readonly ButtonWidget _button;
            private bool _pressed;

            public PressGesture(ButtonWidget button) {
                _button = button;
            }

            public override void OnEvent(AGestureEvent gestureEvent) {
                // Pressed only on a down or move event while AnimateInteractions is on; an up, a
                // cancel or any other event counts as released.
                var pressed = _button.AnimateInteractions && gestureEvent is FingerDownEvent or FingerMoveEvent;
                // Only a change of state moves the children, so a run of move events shifts them
                // once.
                if (pressed == _pressed)
                    return;

                _pressed = pressed;
                foreach (var it in _button.Widgets)
                    it.Y += pressed ? Shift : -Shift;
            }
        }
    }
}
