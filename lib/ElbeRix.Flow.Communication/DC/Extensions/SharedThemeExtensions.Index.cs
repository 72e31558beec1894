using System;
using ElbeRix.Flow.Communication.DC.Administration.Branding;

namespace ElbeRix.Flow.Communication.DC.Extensions
{
    public static partial class SharedThemeExtensions
    {
        /// <summary>
        /// The index of the colour in the theme (hex codes compared without case and leading '#'),
        /// or the default when the theme does not hold it.
        /// </summary>
        public static int IndexForHexCodeOrDefault(this SharedTheme theme, string hexCode, int defaultIndex)
        {
            var colors = theme?.ColorHexCodes;
            if (colors == null || string.IsNullOrEmpty(hexCode))
                return defaultIndex;
            var wanted = hexCode.TrimStart('#');
            var index = colors.FindIndex(c => string.Equals(c?.TrimStart('#'), wanted, StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? index : defaultIndex;
        }
    }
}
