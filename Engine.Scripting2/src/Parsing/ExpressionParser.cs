/*
 * Turns source text into parsed expressions, programs, types and modules, and maps offsets back to
 * zero-based lines and columns. Each parse method builds a CharStream, runs a grammar entry point
 * with the Eof goal, and wraps the resulting syntax with the input and the collected errors. When
 * the grammar fails, most methods return a placeholder spanning the whole input with a single
 * "Could not parse." error, while TryParse returns false instead. The constructor is private, so
 * callers use the shared Instance.
 */
using System.Diagnostics.CodeAnalysis;
using System.Web;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Parsing;

public class ExpressionParser
{
    private ExpressionParser()
    {
    }
    
    /// <summary>
    /// Uses the non-greedy Expression entry point and succeeds only if the whole input is consumed;
    /// expr stays null whenever this returns false.
    /// </summary>
    public bool TryParse(string input, [NotNullWhen(true)]out FlowExpression? expr)
    {
        expr = null;
        var stream = CharStream.FromSource(input);
        // Leading trivia is skipped before the grammar runs, so only trailing input is checked
        // against Eof.
        stream = Parse.SkipTrivia(stream);
        
        if (ExpressionGrammar.Expression(stream, ParseGoal.Eof)
                .TryGetValue(out var synExpr, out stream, out var errors) &&
            stream.Eof)
        {
            expr = new FlowExpression(input, synExpr, errors);
            return true;
        }

        return false;
    }
    
    public static ExpressionParser Instance { get; } = new ExpressionParser();

    /// <summary>
    /// Never fails: null becomes empty text, and on failure the result is a Hole; for a
    /// 10-character input the hole and its error span offset 0, length 10.
    /// </summary>
    public FlowExpression ParseExpression(string input)
    {
        input ??= "";
        var stream = CharStream.FromSource(input);
        stream = Parse.SkipTrivia(stream);
        
        if (ExpressionGrammar.GreedyExpression(stream, ParseGoal.Eof)
                .TryGetValue(out var synExpr, out stream, out var errors) &&
            stream.Eof)
        {
            return new FlowExpression(input, synExpr, errors);
        }

        var loc = new Located<Unit>(0, input.Length, Unit.Instance);
        return new FlowExpression(input, loc.Replace(SynExpr.Hole(loc)), [new ParseError(loc.Replace("Could not parse."))]);
    }
    
    /// <summary>
    /// The program is parsed first, and its errors travel inside the FlowProgram handed to
    /// FlowModule.FromProgram.
    /// </summary>
    internal FlowModule ParseModule(string name, string source, IEnvironment<Symbol>? environment = null)
    {
        return FlowModule.FromProgram(new TypeNamespace(name, Maybe.None), ParseProgram(source), environment);
    }
    
    public FlowProgram ParseProgram(string input)
    {
        var stream = CharStream.FromSource(input);
        // Unlike the expression methods, trivia is not skipped here before the program grammar
        // runs.
        if (ProgramGrammar.Program(stream, ParseGoal.Eof)
                .TryGetValue(out var program, out var rest, out var errors) &&
            rest.Eof)
        {
            return new FlowProgram(input, program.Item, errors);
        }

        return new FlowProgram(input, new Syntax.Programs.Program(), [new ParseError(new Located<string>(0, input.Length, "Could not parse."))]);
    }
    
    public FlowProgram ParseProgramLazy(string input)
    {
        // The only difference from ParseProgram is that the stream carries ParseOptions.Lazy.
        var stream = CharStream.FromSource(input, ParseOptions.Lazy);
        if (ProgramGrammar.Program(stream, ParseGoal.Eof)
                .TryGetValue(out var program, out var rest, out var errors) &&
            rest.Eof)
        {
            return new FlowProgram(input, program.Item, errors);
        }

        return new FlowProgram(input, new Syntax.Programs.Program(), [new ParseError(new Located<string>(0, input.Length, "Could not parse."))]);
    }

    public FlowType ParseType(string input)
    {
        // Success here does not depend on endStream reaching end of input.
        if (TypeLevelGrammar.GreedyTypeExpression(CharStream.FromSource(input), ParseGoal.Eof)
                .TryGetValue(out var ty, out var endStream, out var errors))
        {
            return new FlowType(input, ty.Item, errors);
        }

        // The fallback type is an application named "unknown" spanning the whole input.
        return new FlowType(
            input,
            new Syntax.Types.TypeApplication(
                new Syntax.Types.QualifiedTypeName(new Located<string>(0, input.Length, "unknown"), Maybe.None),
                Maybe.None,
                Maybe.None,
                []),
            [new ParseError(new Located<string>(0, input.Length, "Could not parse."))]);
    }
    
    public static string EscapeString(string input)
    {
        // Applies JavaScript string escaping and adds no surrounding quotes.
        return HttpUtility.JavaScriptStringEncode(input);
    }
    
    public static Maybe<int> FindLineNumber(string source, int location)
    {
        if (FindLineAndColumn(source, location).TryGetValue(out var loc))
        {
            return loc.Line;
        }

        return Maybe.None;
    }
    
    /// <summary>
    /// Offsets outside 0 to source.Length - 1 give None, so the offset just past the last character
    /// has no position.
    /// </summary>
    public static Maybe<LineAndColumn> FindLineAndColumn(string source, int offset)
    {
        if (offset < 0)
        {
            return Maybe.None;
        }
        
        if (offset >= source.Length)
        {
            return Maybe.None;
        }
        
        var stream = CharStream.FromSource(source);
        var line = 0;
        var start = 0;
        while (offset > stream.Offset && !stream.Eof)
        {
            start = stream.Offset;
            var next = stream.SkipToNextLine();
            if (next.Offset > offset)
            {
                break;
            }
            
            stream = next;
            start = stream.Offset;
            line++;
        }

        return new LineAndColumn(line, offset - start);
    }
    
    /// <summary>
    /// End is the position of the last character, Start + Length - 1; e.g. Location(5,3) ends at
    /// offset 7.
    /// </summary>
    public static Maybe<(LineAndColumn Start, LineAndColumn End)> FindLineAndColumn(string source, Location location)
    {
        if (FindLineAndColumn(source, location.Start).TryGetValue(out var start) &&
            FindLineAndColumn(source, location.Start + location.Length - 1).TryGetValue(out var end))
        {
            return (start, end);
        }

        return Maybe.None;
    }
}
