/*
 * Draws a canvas widget's visual units onto an Android view. Assigning Widget stores it in
 * WidgetValue, whose Changed handler drops the previous widget's subscriptions and subscribes to
 * the new one's visual changes, which only call Invalidate. Android then calls OnDraw. OnDraw asks
 * the widget for its units at the view's size in density-independent units, turns each shape into
 * a Path through BuildPath, and turns each image into a scaled or rotated bitmap draw. Widget
 * coordinates are multiplied by the factory's Density to get pixels. Both Prepare methods
 * reconfigure and return the one shared _paint, so each returned paint must be used before the
 * next Prepare call.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ALGraphics = Android.Graphics;
using Core = Widgets.Core;

namespace Widgets.Droid
{
    class CanvasWidgetView : Android.Views.View, IWidgetView
    {
        private readonly ViewFactory _factory;

        public Android.Views.View AndroidView => this;

        public Core.AWidget Widget
        {
            get => WidgetValue.Value;
            // The cast throws InvalidCastException when the assigned widget is not a CanvasWidget;
            // null passes through and unbinds the view.
            set => WidgetValue.Value = (Core.CanvasWidget)value;
        }

        private readonly Utils.CompositeDisposable _disposables = new Utils.CompositeDisposable();

        public readonly Core.BindableValue<Core.CanvasWidget> WidgetValue = new Core.BindableValue<Core.CanvasWidget>(default);

        private readonly ALGraphics.Paint _paint = new ALGraphics.Paint();
        /// <summary>
        /// Bitmaps get their own paint, with anti-aliasing and bitmap filtering, so scaled or
        /// rotated images are smoothed.
        /// </summary>
        private readonly ALGraphics.Paint _imagePaint = new ALGraphics.Paint(ALGraphics.PaintFlags.AntiAlias | ALGraphics.PaintFlags.FilterBitmap);

        public CanvasWidgetView(ViewFactory factory) : base(factory.Context)
        {
            _factory = factory;
            LayoutParameters = new FrameLayout.LayoutParams(0, 0);
            // Drawing goes through a hardware layer, which OnDraw clears to transparent at the
            // start of every frame.
            SetLayerType(LayerType.Hardware, null);
            WidgetValue.Changed += OnWidgetChanged;
        }

        private void OnWidgetChanged()
        {
            // The old subscriptions are disposed first, so a previously bound widget can no longer
            // invalidate this view.
            _disposables.Clear();

            var widget = WidgetValue.Value;
            if (widget == null)
                return;

            widget.BasicSubscriptions(this, _factory, _disposables);
            _disposables.Add(widget.VisualValue.Subscribe(OnVisualChanged));
        }

        private void OnVisualChanged()
        {
            Invalidate();
        }

        /// <summary>
        /// Converts a shape's start point and segments, given in density-independent units, into a
        /// pixel Path. prevX and prevY hold the previous segment's end point, unscaled, because an
        /// arc needs its start point to find its center. Any segment type other than Polyline, Line
        /// or Arc throws, and OnDraw catches that exception.
        /// </summary>
        private ALGraphics.Path BuildPath(Core.ShapeUnit u)
        {
            var density = _factory.Density;
            var path = new ALGraphics.Path();

            var (prevX, prevY) = u.StartPoint;

            path.MoveTo(u.StartPoint.X * density, u.StartPoint.Y * density);
            foreach (var segm in u.Segments)
            {
                if (segm is Core.Polyline polyline)
                {
                    foreach (var p in polyline.Points)
                    {
                        path.LineTo(p.X * density, p.Y * density);
                        (prevX, prevY) = p;
                    }
                }
                else if (segm is Core.Line line)
                {
                    path.LineTo(line.Point.X * density, line.Point.Y * density);
                    (prevX, prevY) = line.Point;
                }
                else if (segm is Core.Arc arc)
                {
                    // The requested radius can be too small for the chord from p1 to p2, so it is
                    // raised to half the chord, which keeps the square root below non-negative.
                    // Example: a chord of 20 px with radius 5 px gives r = 10, toCenter = 0, and a
                    // center at the chord midpoint.
                    var r = (float)arc.Radius * density;

                    var p1 = (Core.Vector2)(prevX, prevY) * density;
                    var p2 = arc.Point * density;
                    var v = p2 - p1;
                    var l = v.Length();
                    if (r * 2 < l)
                        r = l / 2;

                    var mid = (p1 + p2) * 0.5f;

                    var toCenter = (float)System.Math.Sqrt(r * r - l * l / 4);
                    // The center lies toCenter away from the chord midpoint along the normalized
                    // Rotate90 of the chord. It is on one side when IsRightSide and IsLargeArc
                    // differ, and on the other side when they match.
                    var c = arc.IsRightSide != arc.IsLargeArc
                        ? mid - v.Rotate90().Normalized() * toCenter
                        : mid + v.Rotate90().Normalized() * toCenter;

                    var angle1 = (p1 - c).GetAngleDegrees();
                    var angle2 = (p2 - c).GetAngleDegrees();
                    // angle3 and angle4 are the two ways round from angle1 to angle2, each in
                    // 0..360, and adding 720 keeps the left operand of % positive. Example: angle1
                    // 10 and angle2 100 give angle3 90 and angle4 270, so a small arc sweeps 90
                    // and a large arc sweeps -270.
                    var angle3 = (angle2 - angle1 + 720) % 360;
                    var angle4 = (angle1 - angle2 + 720) % 360;
                    var sweepAngle = arc.IsLargeArc
                        ? (angle3 > angle4 ? angle3 : -angle4)
                        : (angle3 < angle4 ? angle3 : -angle4);

                    // With forceMoveTo false, ArcTo joins the current point to the arc's start
                    // with a line instead of starting a new contour.
                    path.ArcTo(c.X - r, c.Y - r, c.X + r, c.Y + r, angle1, sweepAngle, false);
                    (prevX, prevY) = arc.Point;
                }
                else
                    throw new System.Exception($"segment not supported {segm}");
            }
            if (u.IsClosed)
                path.Close();
            return path;
        }

        private ALGraphics.Paint PrepareStrokePaint(Core.RgbaColor color, float thickness)
        {
            _paint.Color = color.ToAndroidColor();
            _paint.StrokeWidth = thickness * _factory.Density;
            _paint.SetStyle(ALGraphics.Paint.Style.Stroke);
            _paint.TextAlign = ALGraphics.Paint.Align.Left;
            _paint.Flags = 0;
            _paint.AntiAlias = true;
            _paint.FilterBitmap = true;
            _paint.Dither = true;
            return _paint;
        }

        private ALGraphics.Paint PrepareFillPaint(Core.RgbaColor color)
        {
            _paint.Color = color.ToAndroidColor();
            _paint.SetStyle(ALGraphics.Paint.Style.Fill);
            _paint.TextAlign = ALGraphics.Paint.Align.Left;
            _paint.Flags = 0;
            _paint.AntiAlias = true;
            _paint.FilterBitmap = true;
            _paint.Dither = true;
            return _paint;
        }

        protected override void OnDraw(ALGraphics.Canvas canvas)
        {
            // Any exception while drawing, such as one for an unsupported segment type, is caught
            // and discarded, and the rest of that frame stays undrawn.
            try
            {
                // Clearing with PorterDuff Clear wipes the previous frame's pixels to full
                // transparency.
                canvas.DrawColor(ALGraphics.Color.Transparent, ALGraphics.PorterDuff.Mode.Clear);

                var density = _factory.Density;
                // The widget is asked for its units at the view's size in density-independent
                // units; a layout 300 px wide at density 2 yields 150.
                var wd = LayoutParameters!.Width / density;
                var hd = LayoutParameters!.Height / density;

                var widget = WidgetValue.Value;
                if (widget == null)
                    return;

                foreach (var visualUnit in widget.OnVisual(wd, hd))
                {
                    if (visualUnit is Core.ShapeUnit shapeUnit)
                    {
                        var hasStroke = shapeUnit.StrokeColor.A > 0 && shapeUnit.StrokeThickness > 0;
                        var hasFill = shapeUnit.FillColor.A > 0;
                        // A shape with neither a visible stroke nor a visible fill is skipped
                        // without building a path.
                        if (!hasStroke && !hasFill)
                            continue;

                        var path = BuildPath(shapeUnit);

                        // Fill is drawn before stroke so that the outline sits on top of the fill.
                        if (hasFill)
                            canvas.DrawPath(path, PrepareFillPaint(shapeUnit.FillColor));
                        if (hasStroke)
                            canvas.DrawPath(path, PrepareStrokePaint(shapeUnit.StrokeColor, (float)shapeUnit.StrokeThickness));
                    }
                    else if (visualUnit is Core.ImageUnit imageUnit)
                    {
                        // Only images of this platform's Image class are drawn; any other IImage
                        // type is skipped.
                        if (imageUnit.Image is Image image)
                        {
                            // An angle near zero takes the rectangle draw, which maps the whole
                            // bitmap onto the unit's pixel rectangle.
                            if (System.Math.Abs(imageUnit.Angle) < 0.001)
                            {
                                canvas.DrawBitmap(image.Bitmap,
                                    new Rect(0, 0, image.Bitmap.Width, image.Bitmap.Height),
                                    new RectF((float)imageUnit.X * density, (float)imageUnit.Y * density,
                                        (float)(imageUnit.X + imageUnit.Width) * density, (float)(imageUnit.Y + imageUnit.Height) * density), _imagePaint);
                            }
                            else
                            {
                                var m = new Matrix();
                                // The matrix first scales bitmap pixels to the target pixel size,
                                // then rotates by the negated Angle in degrees about the origin,
                                // then moves to X, Y. The image therefore turns around its own
                                // top-left corner.
                                m.PostScale((float)imageUnit.Width * density / image.Bitmap.Width, (float)imageUnit.Height * density / image.Bitmap.Height);
                                m.PostRotate((float)-imageUnit.Angle);
                                m.PostTranslate((float)imageUnit.X * density, (float)imageUnit.Y * density);
                                canvas.DrawBitmap(image.Bitmap,
                                    m, _imagePaint);
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method take effect only in builds
        /// that define DEBUG.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void ThrowDebugException(string message)
        {
            throw new System.Exception(message);
        }
    }
}
