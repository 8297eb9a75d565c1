/*
 * Draws in a logical space of Width by Height onto a DrawHelper, scaling coordinates by one factor
 * and shifting points. InnerCenter picks the factor and shift so the logical area fits inside the
 * target and is centred. The draw methods map position and size, then forward to the wrapped
 * helper.
 */
using Widgets.Core;

namespace Widgets.Ext {
    public class TransformedDrawHelper {
        private readonly DrawHelper _dh;
        private readonly float _shiftX;
        private readonly float _shiftY;
        private readonly float _scale;

        /// <summary>
        /// The logical size, not the target's.
        /// </summary>
        public readonly float Width;
        public readonly float Height;

        public TransformedDrawHelper(DrawHelper dh, float shiftX, float shiftY, float scale, float width, float height) {
            _dh = dh;
            _shiftX = shiftX;
            _shiftY = shiftY;
            _scale = scale;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Example: a 200x100 target and a 100x100 logical area give factors 2 and 1, minimum 1,
        /// shiftX (200 - 100) / 2 = 50 and shiftY 0.
        /// </summary>
        public static TransformedDrawHelper InnerCenter(DrawHelper dh, float width, float height) {
            float wfactor = dh.Width / width;
            float hfactor = dh.Height / height;
            var factor = System.Math.Min(wfactor, hfactor);
            float shiftX = (dh.Width - width * factor) / 2;
            float shiftY = (dh.Height - height * factor) / 2;
            return new TransformedDrawHelper(dh, shiftX, shiftY, factor, width, height);
        }

        /// <summary>
        /// Points are scaled, then shifted: in the example above, (10, 10) maps to (60, 10).
        /// </summary>
        private Vector2 TransformPoint(Vector2 vector) => (vector.X * _scale + _shiftX, vector.Y * _scale + _shiftY);

        /// <summary>
        /// Sizes are only scaled, because shifting them would change widths and heights.
        /// </summary>
        private Vector2 TransformSize(Vector2 vector) => (vector.X * _scale, vector.Y * _scale);

        public void DrawImage(IImage img, float x, float y, float w, float h, float angle = 0) {
            var (x1, y1) = TransformPoint((x, y));
            var (w1, h1) = TransformSize((w, h));
            _dh.DrawImage(img, x1, y1, w1, h1, angle);
        }

        public void DrawRect(double x, double y, double w, double h, float stroke, RgbaColor color) {
            var (x1, y1) = TransformPoint((x, y));
            var (w1, h1) = TransformSize((w, h));
            _dh.DrawRect(x1, y1, w1, h1, stroke, color);
        }
    }
}
