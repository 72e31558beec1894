/*
 * Exception for script errors that keeps the located message, so handlers can read its source
 * location next to the plain message text.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Runtime;

public class ScriptException : Exception
{
    public ScriptException(Located<string> message) : base(message.Item)
    {
        this.LocatedMessage = message;
    }

    public ScriptException(Located<string> message, Exception inner) : base(message.Item, inner)
    {
        this.LocatedMessage = message;
    }

    public Located<string> LocatedMessage { get; }
}
