using ElbeRix.Flow.Communication.DC.Administration.Branding;

namespace ElbeRix.Flow.Communication.DC.Extensions
{

    public static partial class SharedThemeExtensions
    {
        /// <summary>
        /// The colour at the index, else the first colour, else an empty string.
        /// </summary>
        public static string HexCodeForIndexOrFirstOrEmpty(this SharedTheme theme, int index)
        {
            var colors = theme?.ColorHexCodes;
            if (colors == null || colors.Count == 0)
            {
                return string.Empty;
            }

            return index >= 0 && index < colors.Count ? colors[index] : colors[0];
        }
    }
}
