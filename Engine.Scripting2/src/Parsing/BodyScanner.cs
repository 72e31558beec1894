using System;

namespace Engine.Scripting2.Parsing {

    /// <summary>
    /// JS-block-aware brace scanner used by <see cref="ClassExtractor"/> to find
    /// a method's body extent without running a real JavaScript parser.
    ///
    /// Class methods in the source language are guaranteed to be syntactically-valid
    /// JavaScript blocks, so the scanner only needs to be correct enough to count
    /// matched <c>{ }</c> pairs while skipping over any bytes that the JS engine
    /// itself treats as opaque:
    ///
    /// <list type="bullet">
    ///   <item><description>Line comments <c>// ...</c> to end of line.</description></item>
    ///   <item><description>Block comments <c>/* ... */</c>.</description></item>
    ///   <item><description>Single- and double-quoted string literals with backslash escapes.</description></item>
    ///   <item><description>C#-style verbatim strings <c>@"..."</c> / <c>@'...'</c> with doubled-quote escape.</description></item>
    ///   <item><description>Template strings <c>\`...\`</c> recursing into <c>{...}</c> substitutions.</description></item>
    /// </list>
    /// </summary>
    internal static class BodyScanner {

        /// <summary>
        /// Given an open-brace position, returns the offset <i>just past</i> the matching
        /// close brace, or <c>-1</c> if none is found before <see cref="ReadOnlySpan{T}"/>
        /// is exhausted (unbalanced braces).
        /// </summary>
        public static int ScanBlock(ReadOnlySpan<char> source, int openBraceOffset) {
            // The caller must pass the offset of a '{'. That first brace raises depth to 1, so
            // depth returns to 0 only at its matching close.
            int i = openBraceOffset;
            int depth = 0;
            while (i < source.Length) {
                char c = source[i];
                switch (c) {
                    case '{':
                        depth++;
                        i++;
                        continue;
                    case '}':
                        depth--;
                        i++;
                        // i has already moved past the '}', so for "{a}" at offset 0 the result is
                        // 3, not 2.
                        if (depth == 0) return i;
                        continue;
                    // A '/' not followed by '/' or '*' (division or a regex) falls through and is
                    // treated as an ordinary character.
                    case '/':
                        if (i + 1 < source.Length && source[i + 1] == '/') { i = SkipLineComment(source, i); continue; }
                        if (i + 1 < source.Length && source[i + 1] == '*') { i = SkipBlockComment(source, i); continue; }
                        break;
                    case '"':
                    case '\'':
                        i = SkipString(source, i, verbatim: false);
                        continue;
                    case '@':
                        if (i + 1 < source.Length && (source[i + 1] == '\'' || source[i + 1] == '"')) {
                            // Passing i + 1 makes SkipString read the quote character, not the
                            // '@', as the delimiter.
                            i = SkipString(source, i + 1, verbatim: true);
                            continue;
                        }
                        break;
                    case '`':
                        i = SkipTemplate(source, i);
                        continue;
                }
                // Ordinary characters, and any '/' or '@' that did not start a comment or string,
                // advance by one.
                i++;
            }
            return -1;
        }

        private static int SkipLineComment(ReadOnlySpan<char> source, int i) {
            // Skips both slashes. The loop stops before the newline, so the caller sees the
            // newline as a plain character.
            i += 2;
            while (i < source.Length && source[i] != '\n' && source[i] != '\r') i++;
            return i;
        }

        private static int SkipBlockComment(ReadOnlySpan<char> source, int i) {
            i += 2;
            // The bound keeps i + 1 readable. An unterminated comment consumes the rest of the
            // source.
            while (i + 1 < source.Length) {
                if (source[i] == '*' && source[i + 1] == '/') return i + 2;
                i++;
            }
            return source.Length;
        }

        private static int SkipString(ReadOnlySpan<char> source, int i, bool verbatim) {
            // The opening quote is kept so that a ' inside a "..." string (or the reverse) does
            // not close it.
            char quote = source[i];
            i++;
            while (i < source.Length) {
                char c = source[i];
                // The newline is not consumed, so scanning resumes on the next line.
                if (c == '\n' || c == '\r') {
                    // Unterminated string — bail at end of line.
                    return i;
                }
                // In verbatim mode a backslash is ordinary. A doubled quote ends this scan, and
                // the caller then treats the second quote as the start of a new string.
                if (!verbatim && c == '\\') {
                    // Escape — skip two chars (escaped char never terminates).
                    if (i + 1 < source.Length && source[i + 1] != '\n' && source[i + 1] != '\r') {
                        i += 2;
                    } else {
                        i++;
                    }
                    continue;
                }
                if (c == quote) {
                    return i + 1;
                }
                i++;
            }
            return source.Length;
        }

        /// <summary>
        /// Any '{' inside the template starts a nested ScanBlock, whether or not a '$' comes before
        /// it.
        /// </summary>
        private static int SkipTemplate(ReadOnlySpan<char> source, int i) {
            i++;
            while (i < source.Length) {
                char c = source[i];
                if (c == '`') return i + 1;
                if (c == '{') {
                    int end = ScanBlock(source, i);
                    // An unbalanced substitution consumes the rest of the source, as an
                    // unterminated template does.
                    if (end < 0) return source.Length;
                    i = end;
                    continue;
                }
                i++;
            }
            return source.Length;
        }
    }
}
