// Stand-in for Base64.IsValid of .NET 8, which net48's System.Memory lacks: text is valid Base64
// when, without whitespace, its length is a multiple of four, it uses only the Base64 alphabet and
// has at most two '=' at the end.
namespace System.Buffers.Text;

internal static class Base64Polyfills
{
    extension(Base64)
    {
        public static bool IsValid(string base64Text)
        {
            var count = 0;
            var padding = 0;
            foreach (var c in base64Text)
            {
                if (char.IsWhiteSpace(c))
                {
                    continue;
                }

                if (c == '=')
                {
                    padding++;
                }
                else if (padding > 0 || !(c is >= 'A' and <= 'Z' or >= 'a' and <= 'z' or >= '0' and <= '9' or '+' or '/'))
                {
                    return false;
                }

                count++;
            }

            return count % 4 == 0 && padding <= 2;
        }
    }
}
