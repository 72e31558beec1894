using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.CodeEditor
{
    /// <summary>
    /// Splits an editor's text into tokens for highlighting.
    /// </summary>
    public interface ITokenizer
    {
        IEnumerable<CodeToken> Tokenize(string text);
    }
}
