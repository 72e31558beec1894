using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration.Branding;

namespace ElbeRix.Framework.DotNet.Extensions
{
    /// <summary>
    /// A theme's colours (kept as hex codes like "#2F6DB5") as drawing colours.
    /// </summary>
    public static partial class SharedThemeColorExtensions
    {
        public static List<Color> GetColors(this SharedTheme theme)
        {
            return (theme?.ColorHexCodes ?? new List<string>()).Select(ColorTranslator.FromHtml).ToList();
        }

        /// <summary>
        /// The colour at the index, else the first colour, else Color.Empty when the theme has none.
        /// </summary>
        public static Color ColorForIndexOrFirstOrEmpty(this SharedTheme theme, int index)
        {
            var colors = theme.GetColors();
            if (colors.Count == 0)
                return Color.Empty;
            return index >= 0 && index < colors.Count ? colors[index] : colors[0];
        }

        /// <summary>
        /// The index of the first theme colour with the same ARGB value, else defaultIndex.
        /// </summary>
        public static int IndexForColorOrDefault(this SharedTheme theme, Color color, int defaultIndex)
        {
            var index = theme.GetColors().FindIndex(c => c.ToArgb() == color.ToArgb());
            return index >= 0 ? index : defaultIndex;
        }
    }
}
