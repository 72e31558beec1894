/*
 * A lazy binding for a function declaration, so nothing about the function is built until the name
 * is first read. Force evaluates the argument defaults synchronously, in the captured program
 * state as it stands at that moment. It then builds the function from the name, self flag,
 * arguments, type arguments, those defaults and the body, and always yields Some.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;

namespace Engine.Scripting2.Runtime.Lazy;

internal sealed class FunctionDeclarationThunk : ILazyValueThunk
{
    private readonly ProgramState _context;
    private readonly Located<string> _name;
    private readonly bool _isSelfFunction;
    private readonly IReadOnlyList<Located<SynFunctionArgument>> _arguments;
    private readonly IReadOnlyList<Located<string>> _typeArguments;
    private readonly Program _body;

    public FunctionDeclarationThunk(
        ProgramState context,
        Located<string> name,
        bool isSelfFunction,
        IReadOnlyList<Located<SynFunctionArgument>> arguments,
        IReadOnlyList<Located<string>> typeArguments,
        Program body)
    {
        _context = context;
        _name = name;
        _isSelfFunction = isSelfFunction;
        _arguments = arguments;
        _typeArguments = typeArguments;
        _body = body;
    }

    /// <summary>
    /// Listed among known names even before it has been forced.
    /// </summary>
    public bool IncludeInKnownNames => true;

    public Maybe<Value> Force()
    {
        var evaluatedDefaultsForFunction =
            RuntimeModuleInterpreter.EvaluateDefaultsSync(_context, _arguments);

        return new Maybe<Value>(RuntimeModuleInterpreter.MakeFunction(
            _context,
            _name,
            _isSelfFunction,
            _arguments,
            _typeArguments,
            evaluatedDefaultsForFunction,
            _body));
    }
}
