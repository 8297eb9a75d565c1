namespace Widgets.Core {
    public readonly record struct RgbaColor(byte R, byte G, byte B, byte A) {
        public static readonly RgbaColor White = new RgbaColor(255, 255, 255);

        public RgbaColor(byte r, byte g, byte b) : this(r, g, b, 255) {
        }

        /// <summary>0xRRGGBB, opaque.</summary>
        public static RgbaColor FromRgb(int rgb) => ((uint)rgb << 8) | 0xFF;

        public RgbaColor WithAlpha(int alpha) => this with { A = (byte)alpha };

        /// <summary>0xRRGGBBAA.</summary>
        public static implicit operator RgbaColor(uint rgba)
            => new RgbaColor((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);

        public static implicit operator RgbaColor((int r, int g, int b) t) => new RgbaColor((byte)t.r, (byte)t.g, (byte)t.b);

        public static implicit operator RgbaColor((int r, int g, int b, int a) t) => new RgbaColor((byte)t.r, (byte)t.g, (byte)t.b, (byte)t.a);
    }

    public static class RgbaColors {
        public static readonly RgbaColor Black = new RgbaColor(0, 0, 0);
        public static readonly RgbaColor Magenta = new RgbaColor(255, 0, 255);
    }

    public static class RgbaColorExt {
        public static RgbaColor ToRgbaColor(this int rgb) => RgbaColor.FromRgb(rgb);
    }
}
