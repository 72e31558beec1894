/*
 * Finds the completion suggestion whose span covers the cursor and turns it into completion items.
 * The three public overloads each take a parsed program, expression or type plus its analysis
 * result, and hand their parse errors and suggestions to one private method. AutoCompleteItem is
 * the item that results: a display name, a private kind tag, an optional type and an action. Items
 * are built only through its factory methods, which decide how the name is rendered.
 */
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing.Analysis;

namespace Engine.Scripting2.Typing.Tooling;

public static class AutoComplete
{
    public static IEnumerable<AutoCompleteItem> GetItems(FlowProgram program, AnalysisResult analysisResult, string source, int offset)
       => GetItems(program.ParseErrors, analysisResult.Suggestions, source, offset);

    public static IEnumerable<AutoCompleteItem> GetItems(FlowExpression expression, ExpressionTypeResult typeResult, string source, int offset)
       => GetItems(expression.ParseErrors, typeResult.Suggestions, source, offset);

    public static IEnumerable<AutoCompleteItem> GetItems(FlowType typeExpression, ExpressionTypeResult typeResult, string source, int offset)
       => GetItems(typeExpression.ParseErrors, typeResult.Suggestions, source, offset);

    private static IEnumerable<AutoCompleteItem> GetItems(IEnumerable<ParseError> parseErrors,IEnumerable<Located<Suggestion>> suggestions, string source, int offset)
    {
        // Suggestions carried by parse errors are placed ahead of the analyzer's suggestions, so
        // where both cover the offset the parse-error one wins. A span counts as covering the
        // offset after ExpandToWhiteSpace widens it against the source.
        var locatedSuggestion = parseErrors.Choose(x => x.ParseSuggestion).Concat(suggestions).FirstOrNone(s =>
            s.ExpandToWhiteSpace(source).Contains(offset));
        // Every name the matched suggestion's environment knows is looked up again through Get,
        // and only names that produce an item are kept. With no covering suggestion the result is
        // an empty sequence rather than null.
        return locatedSuggestion.Select(s => s.Item.Environment.KnownNames().Choose(n => s.Item.Environment.Get(n))).Otherwise(Enumerable.Empty<AutoCompleteItem>());
    }
}

/// <summary>
/// Holds one completion entry, whose kind can be queried only through the Is methods.
/// </summary>
public class AutoCompleteItem
{
    private enum ItemType
    {
        Value,  
        Type,
        Field,
        Keyword,
        Module,
        Verbatim
    }

    private AutoCompleteItem(string name, ItemType itemType, Tau? type, AutoCompleteAction action)
    {
        // Field entries get ": " appended here, after any quoting, so a field named x appears as
        // "x: ".
        Name = itemType == ItemType.Field ? name + ": " : name;
        _itemType = itemType;
        _type = type;
        Action = action;
    }

    public string Name { get; }

    private readonly ItemType _itemType;
    private readonly Tau? _type;


    public AutoCompleteAction Action { get; }
    
    /// <summary>
    /// The out type is filled from _type whatever the kind, and the result is true only for
    /// Verbatim entries.
    /// </summary>
    public bool IsVerbatim([NotNullWhen(true)] out Tau? type)
    {
        type = _type;
        return _itemType == ItemType.Verbatim;
    }

    public bool IsValue([NotNullWhen(true)] out Tau? type)
    {
        type = _type;
        return _itemType == ItemType.Value;
    }

    public bool IsType() => _itemType == ItemType.Type;
    public bool IsKeyword() => _itemType == ItemType.Keyword;
    public bool IsField() => _itemType == ItemType.Field;
    public bool IsModule() => _itemType == ItemType.Module;
    public bool IsVerbatim() => _itemType == ItemType.Verbatim;

    /// <summary>
    /// A name that passes IsValidIdentifier is returned unchanged. Any other name is escaped and
    /// quoted: after member access it becomes "escaped", and elsewhere it gets a leading # as
    /// #"escaped".
    /// </summary>
    private static string RenderName(string name, bool isMemberAccess)
    {
        if (ExpressionGrammar.IsValidIdentifier(name))
        {
            return name;
        }
        if (isMemberAccess)
        {
            return $"\"{ExpressionParser.EscapeString(name)}\"";
        }
        return $"#\"{ExpressionParser.EscapeString(name)}\"";
    }

    public static AutoCompleteItem Value(string name, Tau type, bool isMemberAccess, AutoCompleteAction action = AutoCompleteAction.Replace)
        => new AutoCompleteItem(RenderName(name, isMemberAccess), ItemType.Value, type, action);

    /// <summary>
    /// Unlike Value, the name skips RenderName, so the caller's text is inserted exactly as given.
    /// </summary>
    public static AutoCompleteItem Verbatim(string name, Tau type, bool isMemberAccess, AutoCompleteAction action = AutoCompleteAction.Replace)
        => new AutoCompleteItem(name, ItemType.Verbatim, type, action);

    public static AutoCompleteItem Type(string name, AutoCompleteAction action = AutoCompleteAction.Replace)
        => new AutoCompleteItem(name, ItemType.Type, null, action);

    /// <summary>
    /// The name is quoted as in member access and the entry carries no type.
    /// </summary>
    public static AutoCompleteItem Field(string name, Tau type)
        => new AutoCompleteItem(RenderName(name, true), ItemType.Field, null, AutoCompleteAction.Replace);

    public static AutoCompleteItem Keyword(string name, AutoCompleteAction action = AutoCompleteAction.Replace)
        => new AutoCompleteItem(name, ItemType.Keyword, null, action);

    public static AutoCompleteItem Module(string name, AutoCompleteAction action = AutoCompleteAction.Replace)
        => new AutoCompleteItem(name, ItemType.Module, null, action);
}
