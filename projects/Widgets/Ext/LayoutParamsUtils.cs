/*
 * Reads and writes named float entries of a LayoutParams: side margins, fixed width and height,
 * proportional width and height, and display order. Try* reads report whether a key is present,
 * Get* reads fall back to 0, and With* writes call SetFloatValue and return its result so that
 * calls can be chained. The grid, stack and overflow layouts pass the Try* methods as delegates to
 * choose the axis they work on.
 */
using Widgets.Core;

namespace Widgets.Ext {
    public static class LayoutParamsUtils {
        public const string MarginKey = "margin";
        public const string LeftKey = "left";
        public const string RightKey = "right";
        public const string TopKey = "top";
        public const string BottomKey = "bottom";
        public const string WidthKey = "width";
        public const string HeightKey = "height";
        public const string HeightProportionalKey = "height_proportional";
        public const string WidthProportionalKey = "width_proportional";
        public const string OrderKey = "order";

        /// <summary>
        /// Null params count as having no value: the method returns false with result 0, so layouts
        /// can query children that have no params.
        /// </summary>
        private static bool TryGetValueInternal(LayoutParams self, string key, out float result) {
            if (self != null)
                return self.TryGetFloatValue(key, out result);

            result = 0;
            return false;
        }

        /// <summary>
        /// Example: with no left key the supplied default is returned, and every Get* method here
        /// passes 0.
        /// </summary>
        private static float GetValueInternal(LayoutParams self, string key, float deflt) {
            if (!TryGetValueInternal(self, key, out var result))
                return deflt;

            return result;
        }

        public static bool TryGetLeft(this LayoutParams self, out float result)
            => TryGetValueInternal(self, LeftKey, out result);

        public static bool TryGetRight(this LayoutParams self, out float result)
            => TryGetValueInternal(self, RightKey, out result);

        public static bool TryGetTop(this LayoutParams self, out float result)
            => TryGetValueInternal(self, TopKey, out result);

        public static bool TryGetBottom(this LayoutParams self, out float result)
            => TryGetValueInternal(self, BottomKey, out result);

        public static float GetLeft(this LayoutParams self)
            => GetValueInternal(self, LeftKey, 0);

        public static float GetRight(this LayoutParams self)
            => GetValueInternal(self, RightKey, 0);

        public static float GetTop(this LayoutParams self)
            => GetValueInternal(self, TopKey, 0);

        public static float GetBottom(this LayoutParams self)
            => GetValueInternal(self, BottomKey, 0);

        public static LayoutParams WithLeft(this LayoutParams self, float value)
            => self.SetFloatValue(LeftKey, value);

        public static LayoutParams WithRight(this LayoutParams self, float value)
            => self.SetFloatValue(RightKey, value);

        public static LayoutParams WithTop(this LayoutParams self, float value)
            => self.SetFloatValue(TopKey, value);

        public static LayoutParams WithBottom(this LayoutParams self, float value)
            => self.SetFloatValue(BottomKey, value);

        /// <summary>
        /// Sets all four side margins; the chain relies on each With* returning params to continue
        /// on.
        /// </summary>
        public static LayoutParams WithMargin(this LayoutParams self, float left, float top, float right, float bottom)
            => self.WithLeft(left).WithTop(top).WithRight(right).WithBottom(bottom);

        public static LayoutParams WithWidth(this LayoutParams self, float value)
            => self.SetFloatValue(WidthKey, value);

        public static LayoutParams WithHeight(this LayoutParams self, float value)
            => self.SetFloatValue(HeightKey, value);

        public static LayoutParams WithSize(this LayoutParams self, float width, float height)
            => self.WithWidth(width).WithHeight(height);

        public static bool TryGetWidth(this LayoutParams self, out float value)
            => TryGetValueInternal(self, WidthKey, out value);

        public static bool TryGetHeight(this LayoutParams self, out float value)
            => TryGetValueInternal(self, HeightKey, out value);

        public static LayoutParams WithWidthProportional(this LayoutParams self, float value)
            => self.SetFloatValue(WidthProportionalKey, value);

        public static LayoutParams WithHeightProportional(this LayoutParams self, float value)
            => self.SetFloatValue(HeightProportionalKey, value);

        /// <summary>
        /// Proportional width is a relative weight, not a pixel size; the grid layouts treat a
        /// missing value as 1.
        /// </summary>
        public static bool TryGetWidthProportional(this LayoutParams self, out float result)
            => TryGetValueInternal(self, WidthProportionalKey, out result);

        public static bool TryGetHeightProportional(this LayoutParams self, out float result)
            => TryGetValueInternal(self, HeightProportionalKey, out result);

        /// <summary>
        /// The int is stored as a float entry, like every other key.
        /// </summary>
        public static LayoutParams WithOrder(this LayoutParams self, int value)
            => self.SetFloatValue(OrderKey, value);

        /// <summary>
        /// The stored float is truncated toward zero, e.g. 2.7 gives 2 and -1.5 gives -1; value is
        /// assigned from result even when false is returned.
        /// </summary>
        public static bool TryGetOrder(this LayoutParams self, out int value) {
            var b = TryGetValueInternal(self, OrderKey, out var result);
            value = (int)result;
            return b;
        }

        /// <summary>
        /// A missing order reads as 0 here, whereas HorizontalGridWidget.Ordered uses the child's
        /// index instead.
        /// </summary>
        public static int GetOrder(this LayoutParams self) {
            if (!TryGetOrder(self, out var result))
                return 0;

            return result;
        }
    }
}
