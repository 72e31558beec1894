using System;

namespace Engine.Scripting2.Runtime.Util;

/// <summary>
/// A compiled LIKE pattern; immutable, so one instance can be shared through the cache.
/// </summary>
public sealed class SqlLikePattern
{
    private readonly PatternInstruction[] _instructions;

    internal SqlLikePattern(PatternInstruction[] instructions)
    {
        _instructions = instructions;
    }

    public bool IsMatch(string str)
    {
        // Matches the whole string against the SQL LIKE pattern (equivalent to ^<pattern>$), case-insensitively.
        // The pattern is a precompiled array of instructions; on a mismatch the matcher long-jumps back to the
        // last seen wildcard instead of backtracking step by step.
        //
        // Instructions are of the following types (see InstructionType enum):
        //
        // - Wildcard (%): matches any zero or more characters
        // - Single char match (_): matches any single character, advancing by one
        // - Literal char match: matches a specific character that is not a special pattern character, advancing by one
        // - Character set match ([abc]): match a character if it is in the set
        // - Character set non-match ([^abc]): match a character if it is not in the set

        int i = 0; // instruction index
        int j = 0; // source string index
        int longJumpI = -1; // last saved wildcard instruction index, -1 if none found
        int longJumpJ = -1; // last saved wildcard string index

        // An empty string skips this loop, so it matches only a pattern made entirely of
        // wildcards, or an empty pattern.
        while (j < str.Length)
        {
            if (i < _instructions.Length)
            {
                var instruction = _instructions[i];

                switch (instruction.Type)
                {
                    case InstructionType.Wildcard:
                        longJumpI = i; // save wildcard location for long-jump
                        longJumpJ = j;
                        i++;
                        continue;
                    // Consumes any character, so the check j < str.Length is enough.
                    case InstructionType.SingleChar:
                        j++;
                        i++;
                        continue;
                    case InstructionType.Literal:
                        // The literal was upper-cased at compile time, so only the input character
                        // needs converting.
                        if (char.ToUpper(str[j]) == instruction.Literal)
                        {
                            j++;
                            i++;
                            continue;
                        }
                        break;
                    case InstructionType.CharSet:
                        if (instruction.CharSet.Contains(char.ToUpper(str[j])))
                        {
                            j++;
                            i++;
                            continue;
                        }
                        break;
                    case InstructionType.NotCharSet:
                        if (!instruction.CharSet.Contains(char.ToUpper(str[j])))
                        {
                            j++;
                            i++;
                            continue;
                        }
                        break;
                }
            }
            // if there was no instruction match -- we've reached the end of instructions, or
            // the current string index does not match the current instruction - use long-jump
            // to go back to the last seen wildcard
            if (longJumpI >= 0)
            {
                // Resumes just after the wildcard and lets it absorb one more character. For
                // example, with "%b" and "aab" the wildcard absorbs "", then "a", then "aa", and
                // then b matches.
                i = longJumpI + 1;
                j = ++longJumpJ;
            }
            else
            {
                return false;
            }
        }
        // make sure all the remaining instructions are wildcards
        for (; i < _instructions.Length; i++)
        {
            if (_instructions[i].Type != InstructionType.Wildcard)
            {
                return false;
            }
        }
        return true;
    }
}
