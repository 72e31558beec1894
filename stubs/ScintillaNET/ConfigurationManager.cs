// Replacement for ScintillaNET.ConfigurationManager: the lexer language and the style folder.
namespace ScintillaNET
{
    public class ConfigurationManager
    {
        private readonly Scintilla owner;

        internal ConfigurationManager(Scintilla owner)
        {
            this.owner = owner;
        }

        /// <summary>Folder of custom style files; the replacement keeps its built-in styles.</summary>
        public string CustomLocation { get; set; }

        /// <summary>The lexer language, such as "sql", "mssql" or "plsql".</summary>
        public string Language
        {
            get => owner.Lexing.Lexer;
            set => owner.Lexing.Lexer = value;
        }
    }
}
