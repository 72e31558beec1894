/*
 * Message-only exception; CoerceMember throws it when a record member is missing or of the wrong
 * type.
 */
namespace Engine.Scripting2.Runtime;

public class FunctionException : Exception
{
    public FunctionException(string message) : base(message)
    {
    }
}
