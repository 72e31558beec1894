// Replacement for ScintillaNET.Lexer: the lexer names (Lexing.Lexer holds the name).
namespace ScintillaNET
{
    public static class Lexer
    {
        public const string Cpp = "cpp";
        public const string CppNoCase = "cppnocase";
        public const string Sql = "sql";
    }
}
