/*
 * Describes one compiled step of a SQL LIKE pattern. It holds the instruction type plus either an
 * upper-cased literal character or a character set, and its value equality compares instructions
 * by content.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Engine.Scripting2.Runtime.Util;

internal readonly struct PatternInstruction: IEquatable<PatternInstruction>
{
    public readonly InstructionType Type;
    public readonly char Literal;
    /// <summary>
    /// Left null when no set is given. Equality treats two null sets as equal and a null set and a
    /// non-null set as different.
    /// </summary>
    public readonly HashSet<char> CharSet;

    public PatternInstruction(InstructionType type, char literal = '\x0', HashSet<char> charSet = null)
    {
        Type = type;
        Literal = literal;
        CharSet = charSet;
    }

    public bool Equals(PatternInstruction other)
    {
        if (Type != other.Type) return false;
        if (Literal != other.Literal) return false;
        if (CharSet == null) return other.CharSet == null;
        if (other.CharSet == null) return false;
        // Compares set contents, not references, so two separately parsed [abc] sets are equal.
        return CharSet.SetEquals(other.CharSet);
    }

    public override bool Equals(object obj)
    {
        return obj is PatternInstruction other && Equals(other);
    }

    public override int GetHashCode()
    {
        return ValueHash.CombineHashCodes(GetHashComponents());
    }

    private IEnumerable<int> GetHashComponents()
    {
        yield return Type.GetHashCode();
        yield return Literal.GetHashCode();
        if (CharSet != null)
        {
            foreach (var c in CharSet)
            {
                yield return c.GetHashCode();
            }
        }
    }

    public static bool operator ==(PatternInstruction left, PatternInstruction right) => left.Equals(right);

    public static bool operator !=(PatternInstruction left, PatternInstruction right) => !left.Equals(right);
}
