// Replacement for gudusoft.gsqlparser's syntax error record: XPosition is the 1-based line,
// YPosition the 1-based column, Token the text of the token where parsing failed, Hint what was expected.
namespace gudusoft.gsqlparser
{
    public class TSyntaxError
    {
        public TSyntaxError(string token, int xPosition, int yPosition, string hint)
        {
            Token = token;
            XPosition = xPosition;
            YPosition = yPosition;
            Hint = hint;
        }

        public string Token { get; }
        public int XPosition { get; }
        public int YPosition { get; }
        public string Hint { get; }
    }
}
