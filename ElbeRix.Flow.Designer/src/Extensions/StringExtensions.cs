/*
 * String helpers for inclusive index slicing with clamped bounds and for collapsing leading and
 * trailing runs of whitespace to a single space.
 */
using System;
using System.Text;

namespace ElbeRix.Flow.Designer.Extensions
{
    public static class StringExtensions
    {
        public static string GetRange(this string input, int startIndex)
        {
            // Passing Length as the end gets clamped to the last index, so this returns everything
            // from startIndex on.
            return GetRange(input, startIndex, input.Length);
        }

        public static string GetRange(this string input, int startIndex, int endIndex)
        {
            // Handle out of bounds indexes.

            if (startIndex < 0)
            {
                startIndex = 0;
            }

            if (endIndex > (input.Length - 1))
            {
                endIndex = input.Length - 1;
            }

            if (endIndex < 0)
            {
                return string.Empty;
            }


            //Find the characters between the 2 supplied indexes
            var stringBuilder = new StringBuilder();
            // Both ends are inclusive: "abcdef".GetRange(1, 3) yields "bcd"; a start past the end
            // yields an empty string.
            for (int i = startIndex; i <= endIndex; i++)
            {
                stringBuilder.Append(input[i]);
            }
            return stringBuilder.ToString();
        }

        public static string TrimRepeatedBlankdSpaces(this string input)
        {
            if (input.StartsWith(" "))
            {
                // TrimStart removes tabs as well as spaces, so any leading whitespace run becomes
                // one space.
                input = $" {input.TrimStart()}";
            }

            if (input.EndsWith(" "))
            {
                input = $"{input.TrimEnd()} ";
            }

            return input;
        }
    }
}
