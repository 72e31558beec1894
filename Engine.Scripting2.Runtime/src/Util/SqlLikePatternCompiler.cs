/*
 * Turns a LIKE pattern string into the instruction array that SqlLikePattern runs. Compile goes
 * through the shared cache, and CacheSize exposes the cache limit with negative values raised to
 * zero. Literals and set members are upper-cased here, matching the upper-casing the matcher
 * applies to input.
 */
using System.Collections.Generic;

namespace Engine.Scripting2.Runtime.Util;

public static class SqlLikePatternCompiler
{
    public static int CacheSize
    {
        get => SqlLikePatternCache.MaxCacheSize;
        set => SqlLikePatternCache.MaxCacheSize = System.Math.Max(0, value);
    }

    public static SqlLikePattern Compile(this string pattern)
    {
        return SqlLikePatternCache.GetOrAdd(pattern);
    }

    internal static SqlLikePattern InternalCompile(string pattern)
    {
        List<PatternInstruction> instructions = new List<PatternInstruction>();
        int ii = 0;
        while (ii < pattern.Length)
        {
            char c = pattern[ii];
            if (c == '%')
            {
                // A run of percent signs collapses into one Wildcard, so "a%%_" compiles to
                // Literal A, Wildcard, SingleChar.
                do { ii++; } while (ii < pattern.Length && pattern[ii] == '%');
                instructions.Add(new PatternInstruction(InstructionType.Wildcard));
            }
            else if (c == '_')
            {
                instructions.Add(new PatternInstruction(InstructionType.SingleChar));
                ii++;
            }
            else if (c == '[')
            {
                (var charSet, bool negative) = ParseCharSet(pattern, ref ii);
                instructions.Add(new PatternInstruction(
                    negative ? InstructionType.NotCharSet : InstructionType.CharSet, charSet: charSet));
            }
            else
            {
                instructions.Add(new PatternInstruction(InstructionType.Literal, literal: char.ToUpper(c)));
                ii++;
            }
        }
        return new SqlLikePattern(instructions.ToArray());
    }

    private static (HashSet<char> chars, bool negative) ParseCharSet(string pattern, ref int i)
    {
        i++; // pass [
        bool negative = false;
        if (i < pattern.Length && pattern[i] == '^')
        {
            negative = true;
            i++;
        }
        HashSet<char> chars = new HashSet<char>();
        // The range form applies only when the text is exactly X-Y followed by ']'. For example,
        // "[a-c]" yields A, B and C and moves past ']'. A range whose end sorts before its start
        // yields an empty set.
        if (i + 3 < pattern.Length && pattern[i + 1] == '-' && pattern[i + 3] == ']')
        {
            char from = char.ToUpper(pattern[i]);
            char to = char.ToUpper(pattern[i+2]);
            for (char c = from; c <= to; c++)
            {
                chars.Add(c);
            }
            i += 4;
        }
        else
        {
            // Otherwise every character up to ']' joins the set, so "[a-]" holds A and '-'.
            // Without a closing ']' the set takes the rest of the pattern.
            while (i < pattern.Length && pattern[i] != ']')
            {
                chars.Add(char.ToUpper(pattern[i]));
                i++;
            }
            i++; // pass ]
        }
        return (chars, negative);
    }

}
