/*
 * Defines widgets whose look is a list of drawing units computed on demand. A canvas bumps its
 * VisualValue counter to ask for a redraw, and OnVisual yields the units for a given size. The
 * base class takes them from OnVisualFunc, and CanvasExWidget from a DrawHelper filled by
 * DrawFunc. BorderWidget builds a rounded rectangle and redraws whenever one of its style values
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Widgets.Core {
    public class CanvasWidget : AWidget {
        /// <summary>
        /// The number has no meaning of its own; only its change matters, as each change raises
        /// Changed.
        /// </summary>
        public readonly BindableValue<int> VisualValue = new BindableValue<int>(0);

        public Func<double, double, IEnumerable<AVisualUnit>>? OnVisualFunc { get; set; }

        public virtual IEnumerable<AVisualUnit> OnVisual(double width, double height)
            => OnVisualFunc?.Invoke(width, height) ?? Enumerable.Empty<AVisualUnit>();

        /// <summary>
        /// Each call changes the value, so Changed always fires; in C#'s default unchecked context
        /// the counter wraps rather than throwing.
        /// </summary>
        public void InvalidateVisual() => VisualValue.Value++;
    }

    public class CanvasExWidget : CanvasWidget {
        private bool _autoInvalidate;

        public Action<DrawHelper>? DrawFunc { get; set; }

        /// <summary>Redraws frame after frame while set.</summary>
        public bool AutoInvalidate {
            get => _autoInvalidate;
            set {
                _autoInvalidate = value;
                // Any assignment triggers one redraw, so turning the flag off still draws one more
                // time.
                InvalidateVisual();
            }
        }

        public override IEnumerable<AVisualUnit> OnVisual(double width, double height) {
            var dh = new DrawHelper((float)width, (float)height);
            DrawFunc?.Invoke(dh);
            // Requesting the next redraw from inside drawing keeps frames coming while the flag is
            // on.
            if (AutoInvalidate)
                InvalidateVisual();
            return dh.Units;
        }
    }

    public class BorderWidget : CanvasWidget {
        public readonly BindableValue<RgbaColor> FillColorValue = new BindableValue<RgbaColor>();
        public readonly BindableValue<RgbaColor> StrokeColorValue = new BindableValue<RgbaColor>();
        public readonly BindableValue<double> StrokeThicknessValue = new BindableValue<double>(0);
        public readonly BindableValue<float> RadiusValue = new BindableValue<float>(0);
        public readonly BindableValue<Thickness> PaddingValue = new BindableValue<Thickness>(0);

        public BorderWidget() {
            FillColorValue.Changed += InvalidateVisual;
            StrokeColorValue.Changed += InvalidateVisual;
            StrokeThicknessValue.Changed += InvalidateVisual;
            RadiusValue.Changed += InvalidateVisual;
            PaddingValue.Changed += InvalidateVisual;
        }

        public RgbaColor FillColor {
            get => FillColorValue.Value;
            set => FillColorValue.Value = value;
        }

        public RgbaColor StrokeColor {
            get => StrokeColorValue.Value;
            set => StrokeColorValue.Value = value;
        }

        public double StrokeThickness {
            get => StrokeThicknessValue.Value;
            set => StrokeThicknessValue.Value = value;
        }

        public float Radius {
            get => RadiusValue.Value;
            set => RadiusValue.Value = value;
        }

        public Thickness Padding {
            get => PaddingValue.Value;
            set => PaddingValue.Value = value;
        }

        public override IEnumerable<AVisualUnit> OnVisual(double width, double height) {
            var p = Padding;
            // Padding insets the drawn rectangle; width 100, height 40 and padding 5 give l 5, t
            // 5, r 95, b 35.
            float l = p.Left, t = p.Top, r = (float)width - p.Right, b = (float)height - p.Bottom;
            // Nothing is drawn when the padding leaves no positive area.
            if (r <= l || b <= t)
                yield break;

            // The radius is capped at half the shorter side; in the example above, a radius of 30
            // becomes min(90, 30) / 2 = 15, so the short ends are fully round.
            var radius = Math.Min(Radius, Math.Min(r - l, b - t) / 2);
            // The outline starts just after the top-left corner and goes along the top edge,
            // top-right arc, right edge and on round, ending back at the start point.
            yield return new ShapeUnit((l + radius, t), FillColor,
                new Line(r - radius, t), new Arc((r, t + radius), radius, false),
                new Line(r, b - radius), new Arc((r - radius, b), radius, false),
                new Line(l + radius, b), new Arc((l, b - radius), radius, false),
                new Line(l, t + radius), new Arc((l + radius, t), radius, false)) {
                StrokeColor = StrokeColor,
                StrokeThickness = StrokeThickness,
            };
        }
    }
}
