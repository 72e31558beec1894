/*
 * Each public method wraps a static implementation with HostedLibraryImplementer for the given
 * signature and returns it as a function value. The implementations differ on arguments that
 * cannot become text. Concat substitutes empty strings and contains answers false, while like and
 * getCharCode throw a FunctionException.
 */
using System;
using Engine.Scripting2.Lib.Modules.Text;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;
namespace Engine.Scripting2.Runtime.Lib;
/// <summary>
/// This class implements interface <see cref="ITextModuleImplementation{TValue}"/> to provide standard
/// library text-functions.
/// </summary>
class RuntimeTextModule : ITextModuleImplementation<Value>
{
    static Value ConcatImpl(Value left, Value right)
    {
        // A side that cannot be coerced adds nothing, so only the other side's text remains.
        return Value.CreateText(Coerce.ToText(left).Otherwise("") + Coerce.ToText(right).Otherwise(""));
    }
    public Value Concat(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(ConcatImpl, signature));
    }
    static Value ContainsImpl(Value text, Value lookFor)
    {
        if (!Coerce.AsText(text, out var theText)) return Value.False;
        if (!Coerce.AsText(lookFor, out var theLookFor)) return Value.False;
        // string.Contains compares ordinally, so the match is case-sensitive, and an empty lookFor
        // always matches.
        return new BooleanValue(theText.Contains(theLookFor));
    }
    public Value Contains(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(ContainsImpl, signature));
    }
    static Value LikeImpl(Value text, Value pattern)
    {
        if (!Coerce.AsText(text, out var theText)) throw new FunctionException("Argument 'text' cannot be converted to text.");
        if (!Coerce.AsText(pattern, out var thePattern)) throw new FunctionException("Argument 'pattern' cannot be converted to text.");
        // The pattern is compiled anew on each call before the text is matched against it.
        return new BooleanValue(SqlLikePatternCompiler.Compile(thePattern).IsMatch(theText));
    }
    public Value Like(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(LikeImpl, signature));
    }
    static Value GetCharCodeImpl(Value text, Value index)
    {
        if (!Coerce.AsText(text, out var theText)) throw new FunctionException("Argument 'text' cannot be converted to text.");
        if (!Coerce.AsNumber(index, out var theIndex)) throw new FunctionException("Argument 'index' cannot be converted to number.");
        // Valid indexes run from 0 to length minus one, so empty text rejects every index.
        if (theIndex < 0 || theIndex >= theText.Length) throw new FunctionException("Index out of range.");
        // The cast drops any fraction, and the result is the UTF-16 code unit: for "AB", index 1
        // (or 1.5) returns 66.
        return Value.CreateNumber(theText[(int)theIndex]);
    }
    public Value GetCharCode(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(GetCharCodeImpl, signature));
    }
    static Value NewlineImpl()
    {
        // Environment.NewLine depends on the host platform: "\r\n" on Windows and "\n" elsewhere.
        return Value.CreateText(Environment.NewLine);
    }
    public Value Newline(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(NewlineImpl, signature));
    }
}
