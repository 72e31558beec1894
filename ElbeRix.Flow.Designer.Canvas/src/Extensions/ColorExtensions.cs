/*
 * Shifts color brightness by scaling each channel's distance to 255, parses #RRGGBB strings, and
 * converts between Color and hue/saturation/value, with hue in degrees and saturation and value in
 * 0..1.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;

namespace ElbeRix.Flow.Designer.Canvas.Extensions
{

    public static class ColorExtensions
    {
        /// <summary>
        /// For example, 50 percent on R=100 gives (255-100)*0.5+100 = 177.5, stored as 177.
        /// </summary>
        public static Color LightenBy(this Color color,int percent)
        {
            return ChangeColorBrightness(color, (double)percent / 100);
        }

        /// <summary>
        /// The negated correction subtracts percent of each channel's distance to 255; for example,
        /// 20 on R=100 gives 100-31 = 69.
        /// </summary>
        public static Color DarkenBy(this Color color, int percent)
        {
            return ChangeColorBrightness(color, -1 * (double)percent / 100);
        }

        public static Color GetFromHex(this string hexString)
        {
            // Throws ArgumentException unless a '#' followed by six hex digits appears. The
            // channels are read from positions 1, 3 and 5, and the result is opaque.
            if (!Regex.IsMatch(hexString, "[#]([0-9]|[a-f]|[A-F]){6}\\b"))
            {
                throw new ArgumentException();
            }
            int r = int.Parse(hexString.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
            int g = int.Parse(hexString.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
            int b = int.Parse(hexString.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
            return Color.FromArgb(r, g, b);
        }

        static Color ChangeColorBrightness(Color color, double correction)
        {
            var correctionAsFloat = (float)correction;
            float red = color.R;
            float green = color.G;
            float blue = color.B;

            red = (255 - red) * correctionAsFloat + red;
            green = (255 - green) * correctionAsFloat + green;
            blue = (255 - blue) * correctionAsFloat + blue;

            // Clamps to 0..255, truncates, and keeps the original alpha.
            int r = red < 0 ? 0 : (red > 255 ? 255 : (int)red);
            int g = green < 0 ? 0 : (green > 255 ? 255 : (int)green);
            int b = blue < 0 ? 0 : (blue > 255 ? 255 : (int)blue);

            return Color.FromArgb(color.A, r, g, b);
        }

        public static void ToHSV(this Color color, out double hue, out double saturation, out double value)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));

            hue = color.GetHue();
            // Black gives saturation 0; for example, R=200,G=100,B=50 gives 1-50/200 = 0.75 and
            // value 200/255 ≈ 0.78.
            saturation = (max == 0) ? 0 : 1d - (1d * min / max);
            value = max / 255d;
        }

        public static Color FromHSV(double hue, double saturation, double value)
        {
            // hi is the 60-degree sector and f is the position inside it. For example, hue 90 with
            // saturation and value 1 gives hi 1, f 0.5 and q 128, so the result is (128,255,0)
            // with alpha 255.
            int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);

            value = value * 255;
            int v = Convert.ToInt32(value);
            int p = Convert.ToInt32(value * (1 - saturation));
            int q = Convert.ToInt32(value * (1 - f * saturation));
            int t = Convert.ToInt32(value * (1 - (1 - f) * saturation));

            if (hi == 0)
                return Color.FromArgb(255, v, t, p);
            else if (hi == 1)
                return Color.FromArgb(255, q, v, p);
            else if (hi == 2)
                return Color.FromArgb(255, p, v, t);
            else if (hi == 3)
                return Color.FromArgb(255, p, q, v);
            else if (hi == 4)
                return Color.FromArgb(255, t, p, v);
            else
                return Color.FromArgb(255, v, p, q);
        }
    }

}
