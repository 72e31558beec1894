// Replacement for ScintillaNET.StylesCommon: the numbers of Scintilla's predefined styles.
namespace ScintillaNET
{
    public static class StylesCommon
    {
        public const int Default = 32;
        public const int LineNumber = 33;
        public const int BraceLight = 34;
        public const int BraceBad = 35;
    }
}
