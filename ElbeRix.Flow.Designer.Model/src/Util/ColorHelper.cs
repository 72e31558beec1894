/*
 * Compares colors by their ARGB channels only, so Color.Red and Color.FromArgb(255, 0, 0) count as
 * equal.
 */
using System.Drawing;
using System.Security.Cryptography;

namespace ElbeRix.Flow.Designer.Model.Util
{
    public class ColorHelper
    {
        public static bool AlmostEqual(Color color1, Color color2)
        {
            return color1.A == color2.A
                && color1.R == color2.R
                && color1.G == color2.G
                && color1.B == color2.B;
        }

        

    }
}
