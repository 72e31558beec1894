/*
 * Compiles a parsed program's statements into a flat instruction stream: each visitor method
 * appends operations to context.Stream, and expressions are handed over whole as ISynExpr
 * arguments. Control flow becomes labels plus Branch and BranchIfFalse operations. Loops interpret
 * their bodies through a copied context that has its own BreakLabel, ContinueLabel and a
 * LoopNestingDepth one deeper, so break and continue resolve to the nearest enclosing loop.
 * Assertions, module and type definitions, open-module and parse-error statements append nothing.
 */
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Compilation.Hybrid;

[SuppressMessage("ReSharper", "UseCollectionExpressionForEmpty")]
internal class HybridCompilationInterpreter : IProgramInterpreter<Unit, HybridCompilerContext>
{
    public Unit Assertion(HybridCompilerContext context, Location assertKeyword, Located<ISynExpr> expression)
    {
        return Unit.Instance;
    }

    public Unit Break(HybridCompilerContext context, Located<Unit> loc)
    {
        // In this file BreakLabel is set only in the copied context of ForLoop and WhileLoop, so a
        // break anywhere else throws while the program is being compiled.
        if (context.BreakLabel.TryGetValue(out var label))
        {
            context.Stream.EmitBranch(label);
        }
        else
        {
            throw new InvalidOperationException("break statement outside of loop");
        }

        return Unit.Instance;
    }

    public Unit Conditional(HybridCompilerContext context, 
        Located<ConditionalBranch> ifBranch,
        IReadOnlyList<Located<ConditionalBranch>> elseIfBranches, 
        Maybe<Located<Program>> elseBranch)
    {
        // Layout for if A {x} else if B {y} else {z}: BranchIfFalse A→n1, x, Branch end, n1:
        // BranchIfFalse B→n2, y, Branch end, n2: z, end:. A false condition falls through to the
        // next test.
        var end = context.Stream.CreateLabel();
        foreach (var branch in EnumerableExtensions.Yield(ifBranch.Item).Concat(elseIfBranches.Select(e => e.Item)))
        {
            var next = context.Stream.CreateLabel();
            context.Stream.EmitBranchIfFalse(next, branch.Condition.Item);
            foreach (var statement in branch.Body.Item.Statements)
            {
                // Branch bodies use the unchanged context, so a break or continue inside an if
                // still targets the enclosing loop.
                statement.Item.Interpret(context, this);
            }

            // Without an else, the last branch's jump to end lands on the very next instruction,
            // and CreateOperationList drops such branches.
            context.Stream.EmitBranch(end);
            next.Mark();
        }

        if (elseBranch.TryGetValue(out var elseProgram))
        {
            foreach (var statement in elseProgram.Item.Statements)
            {
                statement.Item.Interpret(context, this);
            }
        }

        end.Mark();

        return Unit.Instance;
    }

    public Unit Continue(HybridCompilerContext context, Located<Unit> loc)
    {
        if (context.ContinueLabel.TryGetValue(out var label))
        {
            context.Stream.EmitBranch(label);
        }
        else
        {
            throw new InvalidOperationException("continue statement outside of loop");
        }

        return Unit.Instance;
    }

    public Unit DefineModule(HybridCompilerContext context, Located<string> name, Located<Program> body)
    {
        return Unit.Instance;
    }

    public Unit Do(HybridCompilerContext context, Located<ISynExpr> expression)
    {
        // The expression is evaluated for its effects only; no name receives the result.
        context.Stream.EmitEval(expression.Item);
        return Unit.Instance;   
    }

    public Unit ErrorStatement(HybridCompilerContext context, Located<ISynExpr> message)
    {
        // The message is wrapped in an error expression and evaluated like a do statement, so the
        // error arises when the operation runs, not while compiling.
        context.Stream.EmitEval(SynExpr.Error(message));
        return Unit.Instance;
    }

    public Unit ForLoop(HybridCompilerContext context, Located<string> iteratorName,
        Located<ISynExpr> sequenceExpression, Located<Program> body)
    {
        var end = context.Stream.CreateLabel();
        
        // Evaluate the sequence once to get the iterator.

        context.Stream.EmitOpenIterator(sequenceExpression.Item);

        // Loop start: pull from the iterator
        var loopStart = context.Stream.CreateLabel();
        // continue jumps here, so every iteration, including the first, starts by pulling into
        // iteratorName.
        loopStart.Mark();
        // end is this pull's label argument and is marked on CloseIterator, so leaving through the
        // pull or through break both reach the close.
        context.Stream.EmitPullFromIterator(iteratorName.Item, end);

        // Loop body

        var innerContext = context with
        {
            BreakLabel = end,
            ContinueLabel = loopStart,
            LoopNestingDepth = context.LoopNestingDepth + 1
        };
        foreach (var statement in body.Item.Statements)
        {
            statement.Item.Interpret(innerContext, this);
        }

        // The copied context shares the same Stream, so emitting through the outer context
        // continues the same sequence.
        context.Stream.EmitBranch(loopStart);

        end.Mark();
        context.Stream.EmitCloseIterator();
        
        return Unit.Instance;
    }

    public Unit FunctionDeclaration(HybridCompilerContext context,
        Located<string> name, 
        Maybe<Located<TypeExpression>> returnType,
        bool isSelfFunction,
        bool isPrivate,
        IReadOnlyList<Located<SynFunctionArgument>> arguments, 
        IReadOnlyList<Located<string>> typeArguments,
        Maybe<string> docComment, 
        Program body)
    {
        // Becomes an assignment of a lambda that holds the body uncompiled; return type, privacy
        // and doc comment do not reach the stream, and the arguments are wrapped without a source
        // location.
        context.Stream.EmitAssignment(name.Item,
            SynExpr.Lambda(Located.Nonlocated<IReadOnlyList<Located<SynFunctionArgument>>>(arguments),
                typeArguments, isSelfFunction, body));

        return Unit.Instance;
    }

    public Unit OpenModule(HybridCompilerContext context,
        Located<string> moduleName)
    {
        return Unit.Instance;
    }

    public Unit ParseError(HybridCompilerContext context, Located<string> message)
    {
        return Unit.Instance;
    }

    public Unit Return(HybridCompilerContext context, Located<ISynExpr> value, Location keywordLocation)
    {
        context.Stream.EmitReturn(value.Item);
        return Unit.Instance;
    }

    public Unit TypeDefinition(HybridCompilerContext context, 
        Located<TypeName> typeName,
        Located<TypeExpression> typeExpression)
    {
        return Unit.Instance;
    }

    public Unit VariableAssignment(HybridCompilerContext context,
        Maybe<Located<Unit>> setKeyword,
        Located<string> name,
        Located<ISynExpr> value)
    {
        context.Stream.EmitAssignment(name.Item, value.Item);
        return Unit.Instance;
    }

    public Unit VariableDeclaration(HybridCompilerContext context,
        Located<string> name,
        Maybe<Located<TypeExpression>> type,
        Located<ISynExpr> value,
        Maybe<string> docComment,
        bool isPrivate)
    {
        // Emits the same Assign as a plain assignment; the declared type, privacy and doc comment
        // are not carried into the stream.
        context.Stream.EmitAssignment(name.Item, value.Item);
        return Unit.Instance;
    }

    public Unit WhileLoop(HybridCompilerContext context, Located<ISynExpr> condition, Program body)
    {
        var loopStart = context.Stream.CreateLabel();
        var end = context.Stream.CreateLabel();

        // The cancellation check sits at the loop head, so it runs before every condition test,
        // after each continue as well.
        loopStart.Mark();

        context.Stream.EmitCheckIfCancelled();
        context.Stream.EmitBranchIfFalse(end, condition.Item);
        
        var innerContext = context with
        {
            BreakLabel = end,
            ContinueLabel = loopStart,
            LoopNestingDepth = context.LoopNestingDepth + 1
        };
        foreach (var statement in body.Statements)
        {
            statement.Item.Interpret(innerContext, this);
        }
        context.Stream.EmitBranch(loopStart);
        end.Mark();
        
        return Unit.Instance;
    }

    public Unit Yield(HybridCompilerContext context,
        Located<ISynExpr> value,
        Location keywordLocation,
        bool isCollection)
    {
        // A collection yield expands into an iterator loop that returns each element in turn; a
        // plain yield emits the same Return as a return statement.
        if (isCollection)
        {
            // For collection yields, we need to open an iterator on the collection expression and yield for each value.
            
            var loopStart = context.Stream.CreateLabel();
            var end = context.Stream.CreateLabel();

            context.Stream.EmitOpenIterator(value.Item);
            
            loopStart.Mark();
            // Each element is pulled into the local "!auto" and read back by the Return that
            // follows.
            context.Stream.EmitPullFromIterator("!auto", end);
            context.Stream.EmitReturn(SynExpr.Identifier(Located.Nonlocated("!auto")));
            context.Stream.EmitBranch(loopStart);
            end.Mark();
            context.Stream.EmitCloseIterator();
        }
        else
        {
            context.Stream.EmitReturn(value.Item);
        }
        
        return Unit.Instance;
    }
}
