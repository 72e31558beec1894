// Replacement for ScintillaNET.Indentation: indentation settings used by the Tab and Return keys.
namespace ScintillaNET
{
    public class Indentation
    {
        public bool ShowGuides { get; set; }
        public int IndentWidth { get; set; } = 4;
        public bool TabIndents { get; set; } = true;
        public bool UseTabs { get; set; } = true;
        public bool BackspaceUnindents { get; set; }
        public SmartIndent SmartIndentType { get; set; } = SmartIndent.None;
    }
}
