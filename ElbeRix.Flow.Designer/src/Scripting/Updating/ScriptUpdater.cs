/*
 * Rewrites flow script by tokenizing it with the current script version and copying each token's
 * source text, except that UpWrap and DownWrap tokens are written as braces. Only text covered by
 * a token reaches the output.
 */
using System;
using System.Linq;
using ElbeRix.Flow.Engine.Scripting;
using System.Text;

namespace ElbeRix.Flow.Designer.Scripting.Updating
{
	internal static class ScriptUpdater
	{
		public static string Update(string input)
		{
			StringBuilder sb = new StringBuilder();
			foreach (var token in new Tokenizer(FlowScriptVersion.Current).Tokenize(input))
			{
				if (token.Type == Tokenizer.TokenType.UpWrap)
				{
					sb.Append("{");
				}
				else if (token.Type == Tokenizer.TokenType.DownWrap)
				{
					sb.Append("}");
				} else
				{
					WriteToken(input, token, sb);
				}
			}
			return sb.ToString();
		}

		private static string Extract(Tokenizer.Token t, string source)
		{
			return source.Substring(t.Start, t.Length);
		}

		private static void WriteToken(string orig, Tokenizer.Token token, StringBuilder builder)
		{
			builder.Append(Extract(token, orig));
		}
	}
}
