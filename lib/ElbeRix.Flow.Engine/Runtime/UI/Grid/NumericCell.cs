using System.Globalization;

namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    /// <summary>
    /// A number cell; null when empty. DisplayValue is the number in the current culture with
    /// DecimalPlaces decimals, or empty.
    /// </summary>
    public class NumericCell : GridCell
    {
        public decimal? Value { get; set; }

        public int DecimalPlaces { get; set; } = 2;

        public string DisplayValue => Value?.ToString("N" + DecimalPlaces, CultureInfo.CurrentCulture) ?? "";
    }
}
