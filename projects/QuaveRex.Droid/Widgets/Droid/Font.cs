/*
 * Measures text for a typeface in density-independent units, in two ways: MeasureText2 uses a
 * Paint's font metrics, and MeasureText lays out a TextView that is never shown. Each method
 * reuses one Paint or TextView and overwrites its settings on every call. Density and font scale
 * are read once, in the constructor.
 */
using UI = Android.Graphics;
using View = Android.Views.View;

namespace Widgets.Droid
{
    class Font : Core.IFont
    {
        public readonly UI.Typeface Typeface;

        private readonly float _density;
        private readonly float _fontScale;
        private readonly Android.Widget.TextView _textView;
        private readonly UI.Paint _paint = new UI.Paint();

        public Font(UI.Typeface typeface, Android.Content.Context context)
        {
            Typeface = typeface;
            _density = context.Resources.DisplayMetrics.Density;
            _fontScale = context.Resources.Configuration.FontScale;
            _textView = new Android.Widget.TextView(context)
            {
                LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent),
            };
        }

        public (float width, float height) MeasureText2(string text, float size)
        {
            _paint.Flags = 0;
            _paint.AntiAlias = true;
            _paint.FilterBitmap = true;
            _paint.Dither = true;
            _paint.TextAlign = UI.Paint.Align.Left;
            // size is in density-independent units; size 10 at density 2 becomes 20 px, and a
            // measured width of 60 px comes back as 30.
            _paint.TextSize = size * _density;
            _paint.SetTypeface(Typeface);
            var metrics = _paint.GetFontMetrics();
            // Height is the full font box from Top to Bottom, so it does not depend on the text.
            var height = metrics.Bottom - metrics.Top;
            return (_paint.MeasureText(text, 0, text.Length) / _density, height / _density);            
        }

        public (float width, float height) MeasureText(string text, float size)
        {
            _textView.Text = text;
            _textView.SetTextSize(Android.Util.ComplexUnitType.Px, size * _density);
            _textView.SetTypeface(Typeface, Android.Graphics.TypefaceStyle.Normal);

            // Unspecified specs let the TextView take its natural size with no width limit.
            var widthSpec = View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified);
            var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, Android.Views.MeasureSpecMode.Unspecified);
            _textView.Measure(widthSpec, heightSpec);
            // The pixel size is scaled by the system font scale and then converted to
            // density-independent units; a width of 100 px with scale 1.15 at density 2 gives
            // 57.5.
            return (_fontScale * _textView.MeasuredWidth / _density, _fontScale * _textView.MeasuredHeight / _density);
        }
    }
}
