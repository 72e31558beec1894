/*
 * Converts between XML text and script records in both directions. Parse reads text with XDocument
 * and maps each element, attribute and qualified name into a record, returning it under a root
 * field. Print walks such a record back into XElement objects and serializes it. Element records
 * carry type, name, elements, attributes and value; attribute records carry type, name and value;
 * names are records of namespace and localName. Comments, processing instructions and text mixed
 * between child elements are not represented, so they are lost on a round trip.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib;

public static class XmlModuleProvider
{
    /// <summary>
    /// These map field names to slots in the arrays built by the ToValue overloads, so the array
    /// order must match these indexes.
    /// </summary>
    static readonly IReadOnlyDictionary<string, int> AttributePositions = new Dictionary<string, int>
    {
        ["type"] = 0,
        ["name"] = 1,
        ["value"] = 2
    }.ToFrozenDictionary();

    static readonly IReadOnlyDictionary<string, int> ElementPositions = new Dictionary<string, int>
    {
        ["type"] = 0,
        ["name"] = 1,
        ["elements"] = 2,
        ["attributes"] = 3,
        ["value"] = 4
    }.ToFrozenDictionary();

    static readonly IReadOnlyDictionary<string, int> QnamePositions = new Dictionary<string, int>
    {
        ["namespace"] = 0,
        ["localName"] = 1
    };

    /// <summary>
    /// Stored in the type field so scripts can tell attribute records from element records; Print
    /// never reads it.
    /// </summary>
    static readonly Value AttributeDiscriminator = Value.CreateText("attribute");
    static readonly Value ElementDiscriminator = Value.CreateText("element");

    public static Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> Provide(string name)
    {
        return name switch
        {
            "parse" => Parse,
            "print" => Print,
            _ => throw new InvalidOperationException($"Unable to provide function '{name}'")
        };
    }

    private static ValueTask<Value> Parse(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (!args.Any()) throw new FunctionException("Expected at least one argument");
        var xmlText = Coerce.ToText(args[0]).Otherwise("");
        // Malformed XML makes XDocument.Parse throw its own XmlException rather than a
        // FunctionException.
        var document = XDocument.Parse(xmlText);

        if (document.Root == null) throw new FunctionException("Invalid XML: missing root element.");
        var root = ToValue(document.Root);

        var rec = Value.CreateRecord(new Record(new Dictionary<string, Value> { { "root", root } }));

        return new ValueTask<Value>(rec);
    }

    private static async ValueTask<Value> Print(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        // The argument must be a record with a root member, and that root's type field is ignored.
        if (!args[0].ToRecord().TryGetValue(out var record)) throw new FunctionException("Expected a record");

        var rootValue = record.Member("root")
            .Otherwise(() => throw new FunctionException("Expected a root element"));

        var rootElement = await ToXElement(rootValue);

        // XDocument.ToString writes the markup without an XML declaration.
        return Value.CreateText(new XDocument(rootElement).ToString());
    }

    private static XName ToXName(Value value)
    {
        if (value.ToRecord().TryGetValue(out var record))
        {
            // An empty namespace text yields a name with no namespace.
            return XName.Get(TextMember(record, "localName"), TextMember(record, "namespace"));
        }

        throw new NotSupportedException("Cannot convert value to element.");
    }

    /// <summary>
    /// Returns object so that attributes and child elements can be combined into one content array.
    /// </summary>
    private static object ToXAttribute(Value value)
    {
        if (value.ToRecord().TryGetValue(out var record))
        {
            var attrName = ToXName(record.Member("name").Otherwise(() => throw new FunctionException("Cannot find attribute name")));
            var attrVal = TextMember(record, "value");
            return new XAttribute(attrName, attrVal);
        }

        throw new NotSupportedException("Cannot convert value to attribute.");
    }

    private static string TextMember(Record record, string name)
    {
        // A missing or non-text member throws, so element records need a value field even when it
        // is empty.
        return record.Member(name)
            .Bind(s => s.ToText())
            .Otherwise(() => throw new FunctionException($"Cannot convert member {name} text."));
    }

    static IAsyncEnumerable<Value> SequenceMember(Record record, string name)
    {
        // A missing or non-sequence member yields an empty stream rather than an error, so
        // elements and attributes are optional.
        return record.Member(name)
            .Bind(s => s.ToSequence())
            .Select(s => s.Rows())
            .Otherwise(AsyncEnumerable.Empty<Value>());
    }

    static async ValueTask<object> ToXElement(Record record)
    {
        var qname = record.Member("name")
            .Select(ToXName)
            .Otherwise(() => throw new FunctionException("Cannot convert to XML name"));
        var elements = SequenceMember(record, "elements");
        var attributes = SequenceMember(record, "attributes");
        var textValue = TextMember(record, "value");

        // Content is the child elements (converted recursively and awaited in order), then the
        // attributes, then the text value. For a record with both children and a value, the text
        // is written after the last child element.
        var contentValues = elements
            .SelectAwaitWithoutCancellation(ToXElement)
            .Concat(attributes.Select(ToXAttribute))
            .AppendFast(textValue);

        var contents = await contentValues.ToArrayAsync();

        var element = new XElement(qname, contents);

        return element;
    }

    private static ValueTask<object> ToXElement(Value value)
    {
        if (value.ToRecord().TryGetValue(out var xmlElement))
        {
            return ToXElement(xmlElement);
        }

        throw new NotSupportedException("Cannot convert value to element.");
    }

    private static Value ToValue(XAttribute attribute)
    {
        var attributeRecordValues = new[]
        {
            AttributeDiscriminator,
            ToValue(attribute.Name),
            Value.CreateText(attribute.Value),
        };

        var positionalDict = new PositionalDictionary<string, Value>(attributeRecordValues, AttributePositions);

        return Value.CreateRecord(new Record(positionalDict));
    }

    private static Value ToValue(XElement element)
    {
        // The value slot is empty when the element has child elements, because XElement.Value
        // would merge all descendant text: <a>hi</a> gives "hi", while <a><b>hi</b></a> gives ""
        // and keeps "hi" only in the child.
        var elementRecordValues = new[]
        {
            ElementDiscriminator,
            ToValue(element.Name),
            Value.CreateSequence(element.Elements().Select(ToValue).ToArray()),
            Value.CreateSequence(element.Attributes().Select(ToValue).ToArray()),
            element.Elements().Any() ? Value.CreateText("") : Value.CreateText(element.Value),
        };

        var positionalDict = new PositionalDictionary<string, Value>(elementRecordValues, ElementPositions);

        return Value.CreateRecord(new Record(positionalDict));
    }

    private static Value ToValue(XName name)
    {
        // The order matches QnamePositions: namespace in slot 0, local name in slot 1.
        var qnameRecordValues = new[]
        {
            Value.CreateText(name.NamespaceName),
            Value.CreateText(name.LocalName)
        };

        var positionalDict = new PositionalDictionary<string, Value>(qnameRecordValues, QnamePositions);

        return Value.CreateRecord(new Record(positionalDict));
    }
}
