/*
 * Lists instruction kinds as byte values, numbered from zero in declaration order.
 */
namespace Engine.Scripting2.Runtime.Util;

internal enum InstructionType : byte
{
    Literal,
    Wildcard,
    SingleChar,
    CharSet,
    NotCharSet,
}
