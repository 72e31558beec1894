// Replacement for ScintillaNET.MarkerSymbol.
namespace ScintillaNET
{
    public enum MarkerSymbol
    {
        Circle,
        RoundRectangle,
        Arrow,
        SmallRectangle,
        ShortArrow,
        Empty,
        /// <summary>
        /// Pixmap is 6 here but 25 in Scintilla.
        /// </summary>
        Pixmap
    }
}
