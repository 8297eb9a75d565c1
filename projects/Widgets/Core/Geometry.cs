/*
 * Provides the immutable 2D vector and four-sided thickness values the widgets use, with
 * conversions so code can write (x, y) or a single number.
 */
using System;

namespace Widgets.Core {
    public readonly record struct Vector2(float X, float Y) {
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);

        public static Vector2 operator *(Vector2 a, float k) => new Vector2(a.X * k, a.Y * k);

        public static implicit operator Vector2((float x, float y) t) => new Vector2(t.x, t.y);

        public static implicit operator Vector2((double x, double y) t) => new Vector2((float)t.x, (float)t.y);

        public float Length() => MathF.Sqrt(X * X + Y * Y);

        public Vector2 Rotate90() => new Vector2(-Y, X);

        public Vector2 Normalized() {
            var length = Length();
            // A zero vector comes back unchanged instead of being divided by zero.
            return length > 0 ? this * (1 / length) : this;
        }

        /// <summary>
        /// Angle from the X axis in degrees, between -180 and 180; (0, 1) gives 90.
        /// </summary>
        public float GetAngleDegrees() => MathF.Atan2(Y, X) * 180 / MathF.PI;
    }

    public readonly record struct Thickness(float Left, float Top, float Right, float Bottom) {
        public float Horizontal => Left + Right;

        public float Vertical => Top + Bottom;

        /// <summary>
        /// A single number sets all four sides, as in Padding = 5.
        /// </summary>
        public static implicit operator Thickness(float value) => new Thickness(value, value, value, value);
    }
}
