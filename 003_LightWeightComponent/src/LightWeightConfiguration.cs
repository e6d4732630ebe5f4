/*
 * Holds process-wide settings for the lightweight controls: a default colour scheme, the flag that
 * makes controls pre-render text to bitmaps, and a 1×1 bitmap that exists only to give a Graphics
 * for measuring strings. Activate creates that bitmap and Dispose releases it, so Activate must
 * run before any control measures text, and Dispose must come after Activate.
 */
using System.Windows.Forms;
using System.Drawing;

namespace LightWeightComponent
{
    public class ColorScheme
    {
        public Color ForegroundColor;
        public Color BackgroundColor;
        public Color HighlightedColor;

        public ColorScheme(Color fore, Color back)
        {
            this.ForegroundColor = fore;
            this.BackgroundColor = back;
            // The two-colour form sets the highlight to white.
            this.HighlightedColor = Color.White;
        }

        public ColorScheme(Color fore, Color back, Color highlighted)
        {
            this.ForegroundColor = fore;
            this.BackgroundColor = back;
            this.HighlightedColor = highlighted;
        }
    }

    public static class LightWeightConfiguration
    {
        public static Bitmap bmpMeasure;

        private static bool _activated = false;

        public static bool UseTextRendering = false;
        public static ColorScheme Theme = new ColorScheme(Color.LightGray, Color.Black);

        public static bool Activated
        {
            get
            {
                return _activated;
            }
        }

        public static void Activate(int MagicNumber)
        {
            _activated = true;
            bmpMeasure = new Bitmap(1, 1);
        }

        public static void Dispose()
        {
            _activated = false;
            bmpMeasure.Dispose();
        }
    }
}
