using System.Collections.Generic;

namespace Widgets.Core {
    public abstract class AVisualUnit {
    }

    public class ShapeUnit : AVisualUnit {
        public readonly Vector2 StartPoint;
        public readonly IEnumerable<ASegment> Segments;
        public readonly RgbaColor FillColor;
        public RgbaColor StrokeColor { get; set; }
        public double StrokeThickness { get; set; }
        public bool IsClosed { get; set; } = true;

        public ShapeUnit(Vector2 startPoint, RgbaColor fillColor, params ASegment[] segments) {
            StartPoint = startPoint;
            FillColor = fillColor;
            Segments = segments;
        }
    }

    public class ImageUnit : AVisualUnit {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public IImage? Image { get; set; }
        /// <summary>Degrees, about the top left corner.</summary>
        public double Angle { get; set; }
    }

    public abstract class ASegment {
    }

    public class Line : ASegment {
        public readonly Vector2 Point;

        public Line(double x, double y) {
            Point = (x, y);
        }
    }

    public class Polyline : ASegment {
        public readonly IEnumerable<Vector2> Points;

        public Polyline(params Vector2[] points) {
            Points = points;
        }
    }

    public class Arc : ASegment {
        public readonly Vector2 Point;
        public readonly double Radius;
        public readonly bool IsRightSide;
        public readonly bool IsLargeArc;

        public Arc(Vector2 point, double radius, bool isRightSide, bool isLargeArc = false) {
            Point = point;
            Radius = radius;
            IsRightSide = isRightSide;
            IsLargeArc = isLargeArc;
        }
    }

    public class DrawHelper {
        public readonly float Width;
        public readonly float Height;
        public readonly List<AVisualUnit> Units = new List<AVisualUnit>();

        public DrawHelper(float width, float height) {
            Width = width;
            Height = height;
        }

        public void DrawImage(IImage img, float x, float y, float w, float h, float angle = 0) {
            Units.Add(new ImageUnit { X = x, Y = y, Width = w, Height = h, Image = img, Angle = angle });
        }

        public void DrawRect(float x, float y, float w, float h, float stroke, RgbaColor color) {
            Units.Add(new ShapeUnit((x, y), default, new Polyline((x + w, y), (x + w, y + h), (x, y + h))) {
                StrokeColor = color,
                StrokeThickness = stroke,
            });
        }
    }
}
