/*
 * String helpers: a substring that clamps to the end of the string, and joining alternatives with
 * "or".
 */
using System.Text;

namespace Engine.Scripting2;

internal static class StringExtensions
{
	public static string BoundsCheckedSubstring(this string s, int start, int length)
	{
		if (string.IsNullOrEmpty(s)) return s;
		// A start past the last character gives empty, and an overlong length is cut; for example,
		// "abcde" with start 3 and length 5 gives "de".
		if (start > s.Length - 1) return "";
		if (start + length > s.Length) length = s.Length - start;
		return s.Substring(start, length);
	}
	
	public static string JoinWithOr(this IEnumerable<string> strings, bool oxford)
	{
		var items = strings as string[] ?? strings.ToArray();
		if (items.Length == 0) return string.Empty;
		if (items.Length == 1) return items[0];
		if (items.Length == 2) return items[0] + " or " + items[1];

		// Items "a", "b" and "c" give "a, b, or c" with oxford set, and "a, b or c" without it.
		var sb = new StringBuilder(items.Sum(s => s.Length) + ((items.Length - 1) * 2) + (oxford ? 5 : 4));
		for (var i = 0; i < items.Length - 1; i++)
		{
			if (i > 0) sb.Append(", ");
			sb.Append(items[i]);
		}

		if (oxford) sb.Append(',');
		sb.Append(" or ");
		sb.Append(items[^1]);
		return sb.ToString();
	}
}
