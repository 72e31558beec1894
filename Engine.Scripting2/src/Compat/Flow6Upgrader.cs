using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace Engine.Scripting2.Compat;

[ExcludeFromCodeCoverage]
public static class Flow6Upgrader
{
    /// <summary>
    /// Tracks what an upcoming `End`, `Then` or `Else` closes, since the old syntax uses the same
    /// keywords for CASE expressions and for statement blocks.
    /// </summary>
    private enum Context
    {
        CaseExpression,
        MultiStmtConditionalBranchBody,
    }


    /// <summary>
    /// Rewrites the program token by token into the current syntax; tokens no rule matches are
    /// copied verbatim, so whitespace and comments survive.
    /// </summary>
    public static string ConvertProgram(string program)
    {
        var tokenizer = new Flow6Tokenizer();
        var tokens = tokenizer.Tokenize(program);

        var builder = new StringBuilder();

        var reader = new TokenReader(program, tokens);

        var contextStack = new Stack<Context>();

        while (reader.Read())
        {
            var token = reader.Current;

            //capture beginning of the case.when expression and push context to stack
            if (reader.CurrentIs(Flow6Tokenizer.TokenType.Case))
            {
                // look for nearest token skipping only whitespace
                var next = reader.NextAfterWhitespace();
                
                // Only `case` directly followed by `when` opens a CASE expression; a plain `case`
                // pushes nothing, so its `End` is treated as a block end.
                if (next?.Type == Flow6Tokenizer.TokenType.When)
                {
                    contextStack.Push(Context.CaseExpression);
                }
            }

            // `where` right after a closing brace becomes `when`
            if (reader.CurrentIs(Flow6Tokenizer.TokenType.Where)
             && reader.PreviousIs(Flow6Tokenizer.TokenType.ClosingBrace))
            {
                builder.Append("when");
                // Skips the normal append so the original `where` text is not emitted as well.
                continue;
            }

            // replace END delimiter w/ `}` if nesting path delimited by e.g. IF .. THEN was established
            if (reader.CurrentIs(Flow6Tokenizer.TokenType.End))
            {
                // The innermost context decides: an `End` that closes a CASE expression must stay
                // `End`, every other `End` becomes `}`.
                if (contextStack.Any() && contextStack.Peek() == Context.CaseExpression)
                {
                    //if inside CASE .. END construct, `End` is kept as it is
                    contextStack.Pop();
                }
                else
                {
                    // replace `End` with `}`
                    builder.Append("}");

                    //`MultiStmtConditionalBranchBody` context established in `THEN` construct
                    if (contextStack.Any()
                        && contextStack.Peek() == Context.MultiStmtConditionalBranchBody)
                    {
                        contextStack.Pop();
                    }

                    // Without this, the `End` text would also be appended by the fallback below.
                    continue;
                }
            }

            // just add `{` before the branch body and push context
            if (reader.CurrentIs(Flow6Tokenizer.TokenType.Then))
            {
                // Inside a CASE expression `then` is kept as is; everywhere else it opens a braced
                // branch body that a later `End`, `else` or `else if` closes.
                if (!contextStack.Any() || contextStack.Peek() != Context.CaseExpression)
                {
                    builder.Append("{");

                    contextStack.Push(Context.MultiStmtConditionalBranchBody);

                    continue;
                }
            }

            //conversion of else if
            if (reader.CurrentIs(Flow6Tokenizer.TokenType.ElseIf)
                || reader.CurrentIs(Flow6Tokenizer.TokenType.Else))
            {
                // plain else (not else if)
                var isElseConditional = reader.CurrentIs(Flow6Tokenizer.TokenType.Else);

                // A plain `else` inside CASE ... END belongs to the expression and is copied
                // unchanged.
                if (isElseConditional
                    && contextStack.Any()
                    && contextStack.Peek() == Context.CaseExpression)
                {
                    builder.Append(reader.ExtractCurrent()); //just `else`
                    continue;
                }

                //what follows is right after a branch body
                if (contextStack.Any()
                    && contextStack.Peek() == Context.MultiStmtConditionalBranchBody)
                {
                    //clear current context
                    contextStack.Pop();

                    // extract leading whitespace
                    var leadingWhitespace = reader.GetLeadingWhitespace();

                    //append closing curly brace
                    builder.Append("}");
                    // The indentation taken from the preceding whitespace is re-emitted after the
                    // brace, so the `else` stays aligned with the original line.
                    builder.Append(Environment.NewLine);

                    //append leading whitespace
                    builder.Append(leadingWhitespace);
                }

                // open the `else` body unless a colon or `{` follows
                if (isElseConditional)
                {
                    // A following colon or `{` already opens the body, so adding `{` here would
                    // open it twice.
                    if (reader.NextAfterWhitespace()?.Type == Flow6Tokenizer.TokenType.Colon)
                    {
                        builder.Append("else");
                    }
                    else if (reader.NextAfterWhitespace()?.Type == Flow6Tokenizer.TokenType.OpeningCurlyBrace)
                    {
                        builder.Append("else");
                    }
                    else
                    {
                        // This `{` opens a branch body that the next `End` closes, so the context
                        // is pushed like after `then`.
                        builder.Append("else {");

                        contextStack.Push(Context.MultiStmtConditionalBranchBody);
                    }
                }
                else
                {
                    // `else if` reaches its own `then`, which supplies the opening brace, so none
                    // is added here.
                    builder.Append("else if");
                }

                continue;
            }

            // `in ("a","b","c")` becomes `in ["a","b","c"]`
            else if (reader.CurrentIs(Flow6Tokenizer.TokenType.BinaryOperator)
                && reader.ExtractCurrent().Equals("in", StringComparison.OrdinalIgnoreCase))
            {
                // Only an `in` followed by a parenthesis containing nothing but literals, commas,
                // whitespace and parentheses becomes a list; other `in` tokens fall through and
                // are copied.
                if (reader.NextAfterWhitespace()?.Type == Flow6Tokenizer.TokenType.OpeningParanthesis)
                {
                    // scan until closing paren, checking if the things inside are literals

                    // can only contain opening parens, literals, whitespace and commas
                    var tupleTokens = reader.ScanUntil(Flow6Tokenizer.TokenType.ClosingParanthesis);

                    // contains only valid tokens
                    if (tupleTokens.All(t => t.TypeIsAny(
                        Flow6Tokenizer.TokenType.OpeningParanthesis,
                        Flow6Tokenizer.TokenType.NumberLiteral,
                        Flow6Tokenizer.TokenType.StringLiteral,
                        Flow6Tokenizer.TokenType.Whitespace,
                        Flow6Tokenizer.TokenType.Comma)))
                    {
                        // ConvertInTuple moves past the closing parenthesis, so the rest of this
                        // iteration sees the token after it.
                        ConvertInTuple(reader, builder);
                    }
                }
            }

            // conversion `table(..)` -> `default({..}*)`
            if (reader.CurrentIs(Flow6Tokenizer.TokenType.Table)
                && reader.NextAfterWhitespace()?.Type == Flow6Tokenizer.TokenType.OpeningParanthesis)
            {
                // There is no `continue` after this, so the token now current after the conversion
                // still passes through the checks below in this same iteration.
                ConvertTable(reader, builder);
            }

            //type declaration conversion (enables nesting)
            if (reader.CurrentIs(Flow6Tokenizer.TokenType.Type))
            {
                // Only `type Name ...` is rewritten; `type` without a following name is copied
                // unchanged.
                if (reader.NextAfterWhitespace()?.Type == Flow6Tokenizer.TokenType.Symbol)
                {
                    ConvertType(reader, builder);
                    continue;
                }
            }

            //object initializer: prefix with `new`
            if (token.Type == Flow6Tokenizer.TokenType.Symbol)
            {
                if (reader.NextAfterWhitespace()?.Type == Flow6Tokenizer.TokenType.OpeningBrace)
                {
                    // A name directly followed by `{` is an object initializer, e.g. `Point {`
                    // becomes `new Point {`.
                    builder.Append($"new {reader.ExtractCurrent()}");
                    continue;
                }
            }

            // `do`/`done` loop bodies become braces.
            if (token.Type == Flow6Tokenizer.TokenType.Do)
            {
                builder.Append("{");
            }
            else if (token.Type == Flow6Tokenizer.TokenType.Done)
            {
                builder.Append("}");
            }
            else if (token.Type == Flow6Tokenizer.TokenType.OpeningBrace)
            {
                builder.Append("{");
            }
            else if (token.Type == Flow6Tokenizer.TokenType.ClosingBrace)
            {
                builder.Append("}");
            }
            else if (token.Type == Flow6Tokenizer.TokenType.Symbol
                     && reader.ExtractCurrent().Equals("nil", StringComparison.OrdinalIgnoreCase))
            {
                // `nil` is matched case-insensitively, so `NIL` and `Nil` also become `null`.
                builder.Append("null");
            }
            else
            {
                if (token.Type == Flow6Tokenizer.TokenType.Symbol
                    && reader.ExtractCurrent().Equals("split", StringComparison.OrdinalIgnoreCase))
                {
                    // Renames only apply to calls; a bare `split` used as a variable name is
                    // copied unchanged.
                    if (reader.NextAfterWhitespace()?.Type == Flow6Tokenizer.TokenType.OpeningParanthesis)
                    {
                        builder.Append("splitToTable");
                        continue;
                    }
                }

                if (token.Type == Flow6Tokenizer.TokenType.Symbol
                    && reader.ExtractCurrent().Equals("isNull", StringComparison.OrdinalIgnoreCase))
                {
                    if (reader.NextAfterWhitespace()?.Type == Flow6Tokenizer.TokenType.OpeningParanthesis)
                    {
                        builder.Append("isNullOrEmpty");
                        continue;
                    }
                }

                if (token.Type == Flow6Tokenizer.TokenType.Symbol
                    && reader.ExtractCurrent().Equals("firstOrEmpty", StringComparison.OrdinalIgnoreCase))
                {
                    if (reader.NextAfterWhitespace()?.Type == Flow6Tokenizer.TokenType.OpeningParanthesis)
                    {
                        builder.Append("firstOrNull");
                        continue;
                    }
                }

                if (token.Type == Flow6Tokenizer.TokenType.Symbol
                    && reader.ExtractCurrent().Equals("lastOrEmpty", StringComparison.OrdinalIgnoreCase))
                {
                    if (reader.NextAfterWhitespace()?.Type == Flow6Tokenizer.TokenType.OpeningParanthesis)
                    {
                        builder.Append("lastOrNull");
                        continue;
                    }
                }

                // Whitespace and comments between `let`, the name, `=` and `function` are allowed
                // by MatchTokens.
                if (reader.MatchTokens(
                    Flow6Tokenizer.TokenType.Let,
                    Flow6Tokenizer.TokenType.Symbol,
                    Flow6Tokenizer.TokenType.Equals,
                    Flow6Tokenizer.TokenType.Function))
                {
                    ConvertFunctionDeclaration(reader, builder);
                }
                else
                {
                    builder.Append(reader.ExtractCurrent());
                }
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Rewrites `let name = function args =&gt; body` into `function name(args) =&gt; body`; the
    /// arrow is dropped before a `{` or `do` body.
    /// </summary>
    public static void ConvertFunctionDeclaration(TokenReader reader, StringBuilder builder)
    {
        builder.Append("function ");

        // skip let
        reader.Read();

        // skip whitespace
        reader.SkipWhiteSpaceAndComments();

        var functionName = reader.ExtractCurrent();

        // hoist function name
        reader.Read();

        // The name is emitted right after `function `, and everything up to the argument list (the
        // `=` and the `function` keyword) is skipped.
        builder.Append(functionName);

        // rest up until symbol or left paren
        reader.SkipWhile(t =>
            t.Type != Flow6Tokenizer.TokenType.Symbol
            && t.Type != Flow6Tokenizer.TokenType.OpeningParanthesis);

        // parenthesized argument list
        if (reader.CurrentIs(Flow6Tokenizer.TokenType.OpeningParanthesis))
        {
            // skip to Lambda
            while (!reader.CurrentIs(Flow6Tokenizer.TokenType.Lambda))
            {
                // Copies the parenthesized argument list as is, stopping at the arrow or at the
                // end of input.
                builder.Append(reader.ExtractCurrent());
                reader.Read();

                if (reader.IsAtEnd)
                {
                    break;
                }
            }
        }
        else
        {
            // wrap single argument in parentheses

            builder.Append("(");
            // A single unparenthesized argument, e.g. `x =>`, is emitted as `(x)`.
            builder.Append(reader.ExtractCurrent());
            reader.Read();
            builder.Append(")");

            IncludeWhitespace(reader, builder);
        }

        // nearest token after whitespace is not a `{` or `do` ?
        if (reader.NextAfterWhitespace()?.TypeIsAny(
            Flow6Tokenizer.TokenType.OpeningCurlyBrace,
            Flow6Tokenizer.TokenType.Do) == false)
        {
            // A block body does not take an arrow, so the arrow is re-emitted only for expression
            // bodies.
            builder.Append("=> ");
        }
        // The original arrow `=>` is left current, so the caller's next Read skips it and it is
        // never emitted twice.
    }

    /// <summary>
    /// Turns `in (1, 2)` into `in [1, 2]`; the caller has already checked that the contents are
    /// only literals, commas and whitespace.
    /// </summary>
    public static void ConvertInTuple(TokenReader reader, StringBuilder builder)
    {
        builder.Append(reader.ExtractCurrent()); // in
        reader.Read();
        IncludeWhitespace(reader, builder);
        // The parenthesis is dropped and replaced by `[`; the inner tokens are copied verbatim,
        // nested parentheses included.
        reader.Read(); // opening paren 

        builder.Append('[');

        while (!reader.IsAtEnd && !reader.CurrentIs(Flow6Tokenizer.TokenType.ClosingParanthesis))
        {
            builder.Append(reader.ExtractCurrent());
            reader.Read();
        }

        // Consumes the closing parenthesis, which is replaced by `]`.
        reader.Read();

        builder.Append(']');
    }

    // `table(..)` ~> `default({..}*)`
    public static void ConvertTable(TokenReader reader, StringBuilder builder)
    {
        // Steps past `table`, which is emitted as `default` instead.
        reader++;
        builder.Append("default");
        IncludeWhitespace(reader, builder);
        builder.Append("({");

        // Skips the opening parenthesis, which is replaced by `({`.
        reader++;

        // emit tokens up until closing paren
        while (!reader.CurrentIs(Flow6Tokenizer.TokenType.ClosingParanthesis))
        {
            builder.Append(reader.ExtractCurrent());

            if (!reader.Read())
            {
                break;
            }
        }

        // Consumes the closing parenthesis, which is replaced by `}*)`; e.g. `table(a)` becomes
        // `default({a}*)`.
        reader.Read(); // skip paren
        builder.Append("}*)");
    }

    // ~> structs
    public static void ConvertTypeContents(TokenReader reader, StringBuilder builder)
    {
        // Expects the reader to be on the opening brace and stops on the closing brace without
        // consuming it; the caller must step past it.
        builder.Append("{");

        // skip opening brace
        reader.Read();

        IncludeWhitespace(reader, builder);

        // continue scanning until closing brace
        while (!reader.IsAtEnd && !reader.CurrentIs(Flow6Tokenizer.TokenType.ClosingBrace))
        {
            // Each field is converted in turn; a field without a colon is emitted as a bare name
            // and scanning goes on.
            ConvertTypeField(reader, builder);
            IncludeWhitespace(reader, builder);

            // expect comma at the end
            if (reader.CurrentIs(Flow6Tokenizer.TokenType.Comma))
            {
                builder.Append(reader.ExtractCurrent());

                reader.Read();

                IncludeWhitespace(reader, builder);
            }
        }

        builder.Append("}");
    }

    //struct field `x: *y` ~> `x: y*`
    public static void ConvertTypeField(TokenReader reader, StringBuilder builder)
    {
        // consume x
        builder.Append(reader.ExtractCurrent());
        reader.Read();

        IncludeWhitespace(reader, builder);

        // must be colon, otherwise return
        if (!reader.CurrentIs(Flow6Tokenizer.TokenType.Colon))
        {
            // The field name is already emitted at this point; only the type part is skipped.
            return;
        }

        // consume colon
        builder.Append(reader.ExtractCurrent());
        reader.Read();

        IncludeWhitespace(reader, builder);

        // A leading `*` marks a reference type and is moved after the type, e.g. `x: *y` becomes
        // `x: y*`.
        var isReferenceType = reader.CurrentIs(Flow6Tokenizer.TokenType.Times); // "*"

        if (isReferenceType)
        {
            reader.Read();
            IncludeWhitespace(reader, builder);
        }

        // symbol or struct instance
        if (reader.CurrentIs(Flow6Tokenizer.TokenType.Symbol))
        {
            // non-struct or nested type
            builder.Append(reader.ExtractCurrent());

            reader.Read();

            IncludeWhitespace(reader, builder);
        }
        else if (reader.CurrentIs(Flow6Tokenizer.TokenType.OpeningBrace))
        {
            // this is a struct, parsing the fields
            ConvertTypeContents(reader, builder);

            // Steps past the nested closing brace, which ConvertTypeContents leaves current.
            reader.Read();

            IncludeWhitespace(reader, builder);
        }

        if (isReferenceType)
        {
            // Whitespace after the type is emitted before this, so `x: * y ,` gives `x:  y *,`.
            builder.Append("*");
        }
    }

    // `type` stmt
    public static void ConvertType(TokenReader reader, StringBuilder builder)
    {
        // Copies the `type` keyword and name up to the opening brace; the `type` statement is
        // dropped silently if no brace follows before the end.
        while (!reader.CurrentIs(Flow6Tokenizer.TokenType.OpeningBrace))
        {
            builder.Append(reader.ExtractCurrent());

            reader.Read();

            if (reader.IsAtEnd)
            {
                return;
            }
        }

        ConvertTypeContents(reader, builder);
    }

    //whitespace separators in programs are optional in the new version; not adding those back in would join tokens together (breaking syntax)
    public static void IncludeWhitespace(TokenReader reader, StringBuilder builder)
    {
        // while whitespace is current
        while (reader.CurrentIs(Flow6Tokenizer.TokenType.Whitespace))
        {
            // Stops on the first non-whitespace token, which the caller then handles.
            builder.Append(reader.ExtractCurrent());

            reader.Read();
        }
    }
}
