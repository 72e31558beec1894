/*
 * The four join kinds a join or selection expression can request.
 */
namespace Engine.Scripting2.Syntax;

public enum JoinOnType
{
    Inner,
    Left,
    Right,
    Outer,
}
