/*
 * Registers a small set of text functions in a function library, each with a host signature and a
 * documentation string, and delegates each function's value to a pluggable implementation.
 * DesigntimeTextModule is the Tau implementation; it returns each signature wrapped by
 * Tau.Function. The module serves as its own environment and exposes no types or submodules.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Typing;
using static Engine.Scripting2.Typing.Tau;

namespace Engine.Scripting2.Lib.Modules.Text;

internal class DesigntimeTextModule : ITextModuleImplementation<Tau>
{
    public Tau Concat(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Contains(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Like(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau GetCharCode(IFunctionSignature signature)
    {
        return Function(signature);
    }

    public Tau Newline(IFunctionSignature signature)
    {
        return Function(signature);
    }   
}


/// <summary>
/// Generic over T so the same registrations work with any ITextModuleImplementation, whichever
/// value type it produces.
/// </summary>
public class TextModule<T> : FunctionLibrary<T>, IModule<T>
{
    private readonly ITextModuleImplementation<T> _impl;

    public TextModule(ITextModuleImplementation<T> impl)
    {
        _impl = impl;
        // Setup must run after _impl is assigned, because every registered lambda reads _impl when
        // it is invoked.
        Setup();
    }

    private void Setup()
    {
        // Two named parameters and a return type: concat takes left and right as Text and returns
        // Text.
        var concat = HostFunctionSignature.BinarySelf("left", Tau.Text, "right", Tau.Text, Tau.Text);
        // The lambda ignores its argument and hands _impl the same signature object that was
        // registered, so the stored signature and the one the implementation sees are identical.
        Functions.Add("concat", (concat, _ => _impl.Concat(concat)));
        AddDocumentation("concat", "Concatenates two text values and returns the result.");
        
        var contains = HostFunctionSignature.BinarySelf("text", Tau.Text, "lookFor", Tau.Text, Tau.Boolean);
        Functions.Add("contains", (contains, _ => _impl.Contains(contains)));
        AddDocumentation("contains", "Checks if the specified text contains the given substring.");
        
        var like = HostFunctionSignature.BinarySelf("text", Tau.Text, "pattern", Tau.Text, Tau.Boolean);
        Functions.Add("like", (like, _ => _impl.Like(like)));
        AddDocumentation("like", "Checks if the specified text matches the given pattern, where the pattern follows the same rules as the 'like' operator.");

        // The index is typed Number, not an integer type, so the implementation decides how
        // fractional or out-of-range indexes behave.
        var getCharCode = HostFunctionSignature.BinarySelf("text", Tau.Text, "index", Tau.Number, Tau.Number);
        Functions.Add("getCharCode", (getCharCode, _ => _impl.GetCharCode(getCharCode)));
        AddDocumentation("getCharCode", "Returns the Unicode code point of the character at the specified index in the text.");
        
        // Nullary takes only a return type, so newline is registered with no parameters.
        var newline = HostFunctionSignature.Nullary(Tau.Text);
        Functions.Add("newline", (newline, _ => _impl.Newline(newline)));
        AddDocumentation("newline", "Returns a text value representing a newline character (operating system dependent).");
    }
    
    public IEnvironment<TypeConstructor> Types => EmptyEnvironment<TypeConstructor>.Instance;
    public IEnvironment<T> Environment => this;
    public IEnvironment<IModule<T>> Modules => EmptyEnvironment<IModule<T>>.Instance;
    /// <summary>
    /// Derived from Modules, which is the empty environment, so this projection is empty as well.
    /// </summary>
    public IEnvironment<ITypeContainer> TypeContainers => Modules.Select(m => (ITypeContainer)m);
}
