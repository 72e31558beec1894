using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.CodeEditor
{
    /// <summary>
    /// Plain text: runs of letters and digits are words, everything else is text; nothing is
    /// highlighted.
    /// </summary>
    public class WordTokenizer : ITokenizer
    {
        public IEnumerable<CodeToken> Tokenize(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                int start = i;
                bool word = char.IsLetterOrDigit(text[i]);
                while (i < text.Length && char.IsLetterOrDigit(text[i]) == word)
                    i++;
                yield return new CodeToken(start, i - start, word ? CodeTokenKind.Identifier : CodeTokenKind.Text);
            }
        }
    }
}
