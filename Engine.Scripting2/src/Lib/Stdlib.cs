/*
 * Builds the script language's standard function table. The constructor stores a host
 * implementation object and immediately runs Setup. For each built-in name, Setup builds a type
 * signature from Tau types, adds the name with a pair of signature and factory to the inherited
 * Functions collection, and in most cases attaches a documentation string. Each factory is a
 * lambda that ignores its argument and calls the matching method on the stored implementation,
 * passing the same signature object it was registered with. Each generic function gets its own
 * TypeVariableScope, and the code here only describes and wires functions without evaluating
 * anything.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib;

/// <summary>
/// The C# type parameter T is only handed on to FunctionLibrary&lt;T&gt; and
/// IStdlibImplementation&lt;T&gt; and is never inspected here. It is unrelated to the script-level
/// type variable names "T", "A1", "A2" and "R" that appear as strings in the signatures below.
/// </summary>
public class Stdlib<T> : FunctionLibrary<T>
{
    /// <summary>
    /// Supplies the behaviour of every registered function. Setup never calls it; each lambda
    /// captures this and reads the field only when the factory is invoked.
    /// </summary>
    private readonly IStdlibImplementation<T> _impl;

    /// <summary>
    /// Registration runs inside the constructor, so a Stdlib is fully populated as soon as it
    /// exists and needs no separate initialise call. The field is assigned first, so any factory
    /// invoked later reads the stored implementation.
    /// </summary>
    public Stdlib(IStdlibImplementation<T> impl)
    {
        _impl = impl;
        Setup();
    }

    /// <summary>
    /// Every block repeats three steps: build the signature, add it with its factory under the
    /// script name, then attach a description. The name string passed to Functions.Add and to
    /// AddDocumentation is given separately each time, so the two must be kept identical when a
    /// function is renamed.
    /// </summary>
    private void Setup()
    {

        // িcount<T>(sequence: Seq<T>): Num
        var count = HostFunctionSignature.UnarySelf(
            "sequence",
            Tau.Sequence(Tau.Any),
            Tau.Number
        );
        // The discard parameter means the factory ignores whatever is passed to it. The captured
        // local count is the very signature stored beside the lambda, so the implementation reads
        // argument names and types from the object that was registered.
        Functions.Add("count", (count, _ => _impl.Count(count)));
        AddDocumentation("count", "Returns the number of elements in the given sequence.");

        // িcountDistinct<T>(sequence: Seq<T>): Num
        var countDistinct = HostFunctionSignature.UnarySelf(
            "sequence",
            Tau.Sequence(Tau.Any),
            Tau.Number
        );
        // As with count, the element type is Tau.Any rather than a type variable. No generic
        // parameter is declared, and the Number result does not depend on what the sequence holds.
        Functions.Add("countDistinct", (countDistinct, _ => _impl.CountDistinct(countDistinct)));
        AddDocumentation("countDistinct", "Returns the number of distinct elements in the given sequence.");

        // িaverage(...values: Seq<Num>): Num
        var average = new FunctionSignatureBuilder()
            .AddArgument("values", Tau.Sequence(Tau.Number))
            .SetReturnType(Tau.Number)
            .SetVariadic(true)
            .Build();
        // Built with FunctionSignatureBuilder rather than a HostFunctionSignature helper because
        // it needs SetVariadic(true). The single declared argument is a sequence of numbers. The
        // registered documentation fixes the empty-sequence result at 0, so an implementation that
        // divides a sum by a count has to handle zero elements separately.
        Functions.Add("average", (average, _ => _impl.Average(average)));
        AddDocumentation("average", "Returns the average of the given numbers, or 0 for an empty sequence.");

        // িupper(input: Text): Text
        var upper = HostFunctionSignature.UnarySelf(
            "input",
            Tau.Text,
            Tau.Text
        );
        // upper, lower, len, urlEncode and urlDecode all take one Text through UnarySelf. They
        // differ only in return type: Text for the converters and Number for len.
        Functions.Add("upper", (upper, _ => _impl.Upper(upper)) );
        AddDocumentation("upper", "Converts all characters in the given text to uppercase.");

        // িlower(input: Text): Text
        var lower = HostFunctionSignature.UnarySelf(
            "input",
            Tau.Text,
            Tau.Text
        );
        Functions.Add("lower", (lower, _ => _impl.Lower(lower)) );
        AddDocumentation("lower", "Converts all characters in the given text to lowercase.");

        // িlen(input: Text): Num
        var len = HostFunctionSignature.UnarySelf(
            "input",
            Tau.Text,
            Tau.Number
        );
        Functions.Add("len", (len, _ => _impl.Len(len)) );
        AddDocumentation("len", "Returns the number of characters in the given text.");

        // িurlEncode(input: Text): Text
        var urlEncode = HostFunctionSignature.UnarySelf(
            "input",
            Tau.Text,
            Tau.Text
        );
        Functions.Add("urlEncode", (urlEncode, _ => _impl.UrlEncode(urlEncode)) );
        AddDocumentation("urlEncode", "Encodes the given text for use in a URL.");

        // িurlDecode(input: Text): Text
        var urlDecode = HostFunctionSignature.UnarySelf(
            "input",
            Tau.Text,
            Tau.Text
        );
        Functions.Add("urlDecode", (urlDecode, _ => _impl.UrlDecode(urlDecode)) );
        AddDocumentation("urlDecode", "Decodes the given URL-encoded text.");

        // িval(input: Any): Num
        var val = HostFunctionSignature.UnaryNonSelf(
            "input",
            Tau.Any,
            Tau.Number
        );
        // Because the input is Tau.Any, the signature lets every value through. A value that
        // cannot become a number is therefore not rejected at this level and reaches the
        // implementation's Val.
        Functions.Add("val", (val, _ => _impl.Val(val)) );
        AddDocumentation("val", "Converts the given value to a number.");

        // িnow(): DateTime
        var now = HostFunctionSignature.Nullary(
            Tau.DateTime
        );
        // Nullary signatures carry only a return type. Any variation in the result of now, guid or
        // getLocale comes from the implementation, not from arguments.
        Functions.Add("now", (now, _ => _impl.Now(now)) );
        AddDocumentation("now", "Returns the current date and time.");

        // िdate(input: Text): DateTime
        var date = HostFunctionSignature.UnaryNonSelf(
            "input",
            Tau.Text,
            Tau.DateTime
        );
        Functions.Add("date", (date, _ => _impl.Date(date)) );
        AddDocumentation("date", "Converts the given text to a date/time value.");

        // िtoDate(input: Text, format: Text): DateTime
        var toDate = HostFunctionSignature.BinaryNonSelf(
            "input",
            Tau.Text,
            "format",
            Tau.Text,
            Tau.DateTime
        );
        // Arguments are declared input first, then format. Swapping them here would change which
        // script argument the implementation treats as the pattern.
        Functions.Add("toDate", (toDate, _ => _impl.ToDate(toDate)) );
        AddDocumentation("toDate", "Converts the given text to a date/time value using the specified format.");

        // िceil(input: Num): Num
        var ceil = HostFunctionSignature.UnaryNonSelf(
            "input",
            Tau.Number,
            Tau.Number
        );
        Functions.Add("ceil", (ceil, _ => _impl.Ceil(ceil)) );
        AddDocumentation("ceil", "Returns the smallest integer greater than or equal to the given number.");

        // िfloor(input: Num): Num
        var floor = HostFunctionSignature.UnaryNonSelf(
            "input",
            Tau.Number,
            Tau.Number
        );
        Functions.Add("floor", (floor, _ => _impl.Floor(floor)) );
        AddDocumentation("floor", "Returns the largest integer less than or equal to the given number.");

        // िrandom(min: Num, max: Num): Num
        var random = HostFunctionSignature.BinaryNonSelf(
            "min",
            Tau.Number,
            "max",
            Tau.Number,
            Tau.Number
        );
        // Both bounds are plain Numbers and the signature imposes no order between them, so a call
        // with min greater than max reaches the implementation unchanged.
        Functions.Add("random", (random, _ => _impl.Random(random)) );
        AddDocumentation("random", "Returns a random number between the specified minimum and maximum values.");

        // िchr(input: Num): Text
        var chr = HostFunctionSignature.UnaryNonSelf(
            "input",
            Tau.Number,
            Tau.Text
        );
        Functions.Add("chr", (chr, _ => _impl.Chr(chr)) );
        AddDocumentation("chr", "Returns the character corresponding to the given character code.");

        // िisNumber(input: 𝟙): Bool
        var isNumber = HostFunctionSignature.UnaryNonSelf(
            "input",
            Tau.UnknownPrimitive,
            Tau.Boolean
        );
        // The input is Tau.UnknownPrimitive rather than Tau.Any. The same type is used for the
        // input of format and formatLocale and for the elements accepted by join.
        Functions.Add("isNumber", (isNumber, _ => _impl.IsNumber(isNumber)) );
        AddDocumentation("isNumber", "Returns true if the given value is a number; otherwise, false.");

        // िmax(...values: Seq<Num>): Num
        var max = new FunctionSignatureBuilder()
            .AddArgument("values", Tau.Sequence(Tau.Number))
            .SetReturnType(Tau.Number)
            .SetVariadic(true)
            .Build();
        // max and min share average's variadic single-sequence shape. Their documentation fixes
        // the result at 0 when they are called with no values.
        Functions.Add("max", (max, _ => _impl.Max(max)));
        AddDocumentation("max", "Returns the largest number from the given numbers, or 0 when called without values.");

        // िmin(...values: Seq<Num>): Num
        var min = new FunctionSignatureBuilder()
            .AddArgument("values", Tau.Sequence(Tau.Number))
            .SetReturnType(Tau.Number)
            .SetVariadic(true)
            .Build();
        Functions.Add("min", (min, _ => _impl.Min(min)));
        AddDocumentation("min", "Returns the smallest number from the given numbers, or 0 when called without values.");

        // िleft(input: Text, count: Num): Text
        var left = HostFunctionSignature.BinarySelf(
            "input",
            Tau.Text,
            "count",
            Tau.Number,
            Tau.Text
        );
        // left and right register identical BinarySelf signatures, so only the implementation
        // method named in each lambda tells them apart. Since count is a Number, a fractional or
        // negative count is not excluded by the type.
        Functions.Add("left", (left, _ => _impl.Left(left)) );
        AddDocumentation("left", "Returns the leftmost 'count' characters from the given text.");

        // िright(input: Text, count: Num): Text
        var right = HostFunctionSignature.BinarySelf(
            "input",
            Tau.Text,
            "count",
            Tau.Number,
            Tau.Text
        );
        Functions.Add("right", (right, _ => _impl.Right(right)) );
        AddDocumentation("right", "Returns the rightmost 'count' characters from the given text.");

        // िregexMatch(input: Text, pattern: Text): Bool
        var regexMatch = HostFunctionSignature.BinarySelf(
            "input",
            Tau.Text,
            "pattern",
            Tau.Text,
            Tau.Boolean
        );
        Functions.Add("regexMatch", (regexMatch, _ => _impl.RegexMatch(regexMatch)) );
        AddDocumentation("regexMatch", "Returns true if the given text matches the specified regular expression pattern; otherwise, false.");

        // िregexMatches(input: Text, pattern: Text): Seq<Text>
        var regexMatches = HostFunctionSignature.BinaryNonSelf(
            "input",
            Tau.Text,
            "pattern",
            Tau.Text,
            Tau.Sequence(Tau.Text)
        );
        // Unlike regexMatch, this one is registered with BinaryNonSelf, and its result is a
        // sequence of texts rather than a Boolean.
        Functions.Add("regexMatches", (regexMatches, _ => _impl.RegexMatches(regexMatches)) );
        AddDocumentation("regexMatches", "Returns a sequence of all matches of the specified regular expression pattern in the given text.");

        // िisNull<T>(value: T?, replacement: T): T
        TypeVariableScope tvScopeIsNull = TypeVariableScope.New();
        // The nullable value, the replacement and the result are all built from tvScopeIsNull, so
        // they refer to one variable. For example, with x of type nullable Num, isNull(x, 5) has T
        // bound to Num and yields a non-nullable Num. The trailing ["T"] lists the generic
        // parameter names.
        var isNull = HostFunctionSignature.BinaryNonSelf(
            tvScopeIsNull,
            "value",
            Tau.Nullable(Tau.TypeVariable("T", tvScopeIsNull)),
            "replacement",
            Tau.TypeVariable("T", tvScopeIsNull),
            Tau.TypeVariable("T", tvScopeIsNull),
            ["T"]
        );
        Functions.Add("isNull", (isNull, _ => _impl.IsNull(isNull)));
        AddDocumentation("isNull", "Returns the replacement value if the given value is null; otherwise, returns the value.");

        // िisNullOrEmpty(value: Text?, replacement: Text): Text
        var isNullOrEmpty = HostFunctionSignature.BinaryNonSelf(
            "value",
            Tau.Nullable(Tau.Text),
            "replacement",
            Tau.Text,
            Tau.Text
        );
        // This variant is fixed to Text rather than generic. Its value argument may be null, but
        // the declared result is non-nullable Text.
        Functions.Add("isNullOrEmpty", (isNullOrEmpty, _ => _impl.IsNullOrEmpty(isNullOrEmpty)));
        AddDocumentation("isNullOrEmpty", "Returns the replacement text if the given text is null or empty; otherwise, returns the text.");

        // िguid(): Text
        var guid = HostFunctionSignature.Nullary(
            Tau.Text
        );
        Functions.Add("guid", (guid, _ => _impl.Guid(guid)));
        AddDocumentation("guid", "Returns a new globally unique identifier (GUID) as text.");

        // िgetLocale(): Text
        var getLocale = HostFunctionSignature.Nullary(
            Tau.Text
        );
        Functions.Add("getLocale", (getLocale, _ => _impl.GetLocale(getLocale)));

        // िformatLocale(input: 𝟙, pattern: Text, locale: Text): Text
        var formatLocale = HostFunctionSignature.TernaryNonSelf(
            "input",
            Tau.UnknownPrimitive,
            "pattern",
            Tau.Text,
            "locale",
            Tau.Text,
            Tau.Text
        );
        // Arguments are ordered input, pattern, locale. format below has the same shape without
        // the locale argument.
        Functions.Add("formatLocale", (formatLocale, _ => _impl.FormatLocale(formatLocale)));
        AddDocumentation("formatLocale", "Formats the input value according to the specified pattern and locale.");

        // िformat(input: 𝟙, pattern: Text): Text
        var format = HostFunctionSignature.BinaryNonSelf(
            "input",
            Tau.UnknownPrimitive,
            "pattern",
            Tau.Text,
            Tau.Text
        );
        Functions.Add("format", (format, _ => _impl.Format(format)));
        AddDocumentation("format", "Formats the input value according to the specified pattern.");

        // िreplace(input: Text, search: Text, replacement: Text): Text
        var replace = HostFunctionSignature.TernarySelf(
            "input",
            Tau.Text,
            "search",
            Tau.Text,
            "replacement",
            Tau.Text,
            Tau.Text
        );
        // replace and regexReplace have identical TernarySelf signatures. The
        // literal-versus-pattern difference lives entirely in which implementation method the
        // factory calls.
        Functions.Add("replace", (replace, _ => _impl.Replace(replace)) );
        AddDocumentation("replace", "Replaces all occurrences of the search text with the replacement text in the given input text.");

        // िregexReplace(input: Text, pattern: Text, replacement: Text): Text
        var regexReplace = HostFunctionSignature.TernarySelf(
            "input",
            Tau.Text,
            "pattern",
            Tau.Text,
            "replacement",
            Tau.Text,
            Tau.Text
        );
        Functions.Add("regexReplace", (regexReplace, _ => _impl.RegexReplace(regexReplace)) );
        AddDocumentation("regexReplace", "Replaces all occurrences that match the specified regular expression pattern with the replacement text in the given input text.");

        // िmid(text: Text, index: Num, count: Num): Text
        var mid = HostFunctionSignature.TernarySelf(
            "text",
            Tau.Text,
            "index",
            Tau.Number,
            "count",
            Tau.Number,
            Tau.Text
        );
        // The index is documented as 0-based, matching the 0-based positions documented for inStr.
        // So for texts t and s, mid(t, inStr(t, s), len(s)) returns the found text whenever inStr
        // did not give -1.
        Functions.Add("mid", (mid, _ => _impl.Mid(mid)));
        AddDocumentation("mid", "Returns a substring from the given text starting at the specified index (0-based) and of the specified length.");

        // िtrim(input: Text): Text
        var trim = HostFunctionSignature.UnarySelf(
            "input",
            Tau.Text,
            Tau.Text
        );
        Functions.Add("trim", (trim, _ => _impl.Trim(trim)) );
        AddDocumentation("trim", "Removes all leading and trailing whitespace characters from the given text.");

        // िinStr(source: Text, lookFor: Text): Num
        var inStr = HostFunctionSignature.BinarySelf(
            "source",
            Tau.Text,
            "lookFor",
            Tau.Text,
            Tau.Number
        );
        Functions.Add("inStr", (inStr, _ => _impl.InStr(inStr)) );
        // The documentation fixes -1 as the not-found result. Callers must test for it before
        // using the value as an index, for example in mid.
        AddDocumentation("inStr", "Returns the position (0-based) of the first occurrence of 'lookFor' in the given text. Returns -1 if not found.");

        // िsplit(text: Text, delimiter: Text): Seq<Text>
        var split = HostFunctionSignature.BinarySelf(
            "text",
            Tau.Text,
            "delimiter",
            Tau.Text,
            Tau.Sequence(Tau.Text)
        );
        Functions.Add("split", (split, _ => _impl.Split(split)));
        AddDocumentation("split", "Splits the given text into a sequence of substrings based on the specified delimiter.");

        // िsplitToTable(text: Text, delimiter: Text): Table
        var splitToTable = HostFunctionSignature.BinarySelf(
            "text",
            Tau.Text,
            "delimiter",
            Tau.Text,
            Tau.Sequence(Tau.ClosedRecord([("value", Tau.Text)]))
        );
        // The element type is a closed record with exactly one Text field named value. Split
        // returns bare texts for the same two arguments.
        Functions.Add("splitToTable", (splitToTable, _ => _impl.SplitToTable(splitToTable)));
        AddDocumentation("splitToTable", "Splits the given text into a table of substrings based on the specified delimiter.");

        // िpow(base: Num, exponent: Num): Num
        var pow = HostFunctionSignature.BinaryNonSelf(
            "base",
            Tau.Number,
            "exponent",
            Tau.Number,
            Tau.Number
        );
        // Both base and exponent are plain Numbers. Fractional or negative exponents pass the
        // signature and are left to the implementation's Pow.
        Functions.Add("pow", (pow, _ => _impl.Pow(pow)) );
        AddDocumentation("pow", "Returns the result of raising the base to the power of the exponent.");

        // िstr(input: Any): Text
        var str = HostFunctionSignature.UnaryNonSelf(
            "input",
            Tau.Any,
            Tau.Text
        );
        Functions.Add("str", (str, _ => _impl.Str(str)) );
        AddDocumentation("str", "Converts the given value to its text representation.");

        // िround(x: Num, decimals: Num = 0): Num
        var round = new FunctionSignatureBuilder()
            .AddArgument("x", Tau.Number)
            .AddArgument(
                "decimals",
                Tau.Number,
                SynExpr.Number(Located.Nonlocated(decimal.Zero)).ToSome<ISynExpr>()
            )
            .SetReturnType(Tau.Number)
            .Build();
        // The default for decimals is a syntax expression, not a runtime value: a number literal 0
        // built with no source location and wrapped as an optional. A call written as round(2.567)
        // therefore gets that literal zero for decimals.
        Functions.Add("round", (round, _ => _impl.Round(round)) );
        AddDocumentation("round", "Rounds the given number to the nearest integer, or to the specified number of decimal places.");

        // िrgb(red: Num, green: Num, blue: Num): Text
        var rgb = HostFunctionSignature.TernaryNonSelf(
            "red",
            Tau.Number,
            "green",
            Tau.Number,
            "blue",
            Tau.Number,
            Tau.Text
        );
        // The signature does not bound the three components to any range. Any Number reaches the
        // implementation, which produces the documented hexadecimal code.
        Functions.Add("rgb", (rgb, _ => _impl.Rgb(rgb)) );
        AddDocumentation("rgb", "Returns the hexadecimal color code for the specified red, green, and blue components.");

        // िempty<T>(seq: Seq<T>): Seq<T>
        TypeVariableScope tvScopeEmpty = TypeVariableScope.New();
        var empty = HostFunctionSignature.UnaryNonSelf(
            tvScopeEmpty,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeEmpty)),
            Tau.Sequence(Tau.TypeVariable("T", tvScopeEmpty)),
            ["T"]
        );
        // Input and output both use T from tvScopeEmpty, so the result keeps the element type of
        // the given sequence. For example, empty applied to a Seq<Text> is typed Seq<Text>.
        Functions.Add("empty", (empty, _ => _impl.Empty(empty)) );
        AddDocumentation("empty", "Returns an empty copy of the given sequence.");

        // first returns a bare T, so the type cannot express an empty sequence. Its documentation
        // says an error is raised instead.
        TypeVariableScope tvScopeFirst = TypeVariableScope.New();
        var first = HostFunctionSignature.UnarySelf(
            tvScopeFirst,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeFirst)),
            Tau.TypeVariable("T", tvScopeFirst),
            ["T"]
        );
        Functions.Add("first", (first, _ => _impl.First(first)));
        AddDocumentation("first", "Returns the first element of the given sequence, raising an error if the sequence is empty.");

        // firstOrNull differs from first's signature only in wrapping the result in Tau.Nullable.
        // lastOrNull below mirrors this for the last element.
        TypeVariableScope tvScopeFirstOrNull = TypeVariableScope.New();
        var firstOrNull = HostFunctionSignature.UnarySelf(
            tvScopeFirstOrNull,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeFirstOrNull)),
            Tau.Nullable(Tau.TypeVariable("T", tvScopeFirstOrNull)),
            ["T"]
        );
        Functions.Add("firstOrNull", (firstOrNull, _ => _impl.FirstOrNull(firstOrNull)));
        AddDocumentation("firstOrNull", "Returns the first element of the given sequence, or null if the sequence is empty.");

        TypeVariableScope tvScopeLastOrNull = TypeVariableScope.New();
        var lastOrNull = HostFunctionSignature.UnarySelf(
            tvScopeLastOrNull,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeLastOrNull)),
            Tau.Nullable(Tau.TypeVariable("T", tvScopeLastOrNull)),
            ["T"]
        );
        Functions.Add("lastOrNull", (lastOrNull, _ => _impl.LastOrNull(lastOrNull)));
        AddDocumentation("lastOrNull", "Returns the last element of the given sequence, or null if the sequence is empty.");

        // firstOrEmpty declares the same signature as first, and lastOrEmpty the same as last.
        // Within each pair, only the implementation method called distinguishes them.
        TypeVariableScope tvScopeFirstOrEmpty = TypeVariableScope.New();
        var firstOrEmpty = HostFunctionSignature.UnarySelf(
            tvScopeFirstOrEmpty,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeFirstOrEmpty)),
            Tau.TypeVariable("T", tvScopeFirstOrEmpty),
            ["T"]
        );
        Functions.Add("firstOrEmpty", (firstOrEmpty, _ => _impl.FirstOrEmpty(firstOrEmpty)));

        TypeVariableScope tvScopeFirstOrDefault = TypeVariableScope.New();
        // The default argument and the result share T with the sequence's elements.
        // firstOrDefault(names, "none") therefore requires "none" to have the element type of
        // names. The same holds for lastOrDefault.
        var firstOrDefault = HostFunctionSignature.BinarySelf(
            tvScopeFirstOrDefault,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeFirstOrDefault)),
            "default",
            Tau.TypeVariable("T", tvScopeFirstOrDefault),
            Tau.TypeVariable("T", tvScopeFirstOrDefault),
            ["T"]
        );
        Functions.Add("firstOrDefault", (firstOrDefault, _ => _impl.FirstOrDefault(firstOrDefault)));
        AddDocumentation("firstOrDefault", "Returns the first element of the given sequence, or the specified default value if the sequence is empty.");

        TypeVariableScope tvScopeLast = TypeVariableScope.New();
        var last = HostFunctionSignature.UnarySelf(
            tvScopeLast,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeLast)),
            Tau.TypeVariable("T", tvScopeLast),
            ["T"]
        );
        Functions.Add("last", (last, _ => _impl.Last(last)));
        AddDocumentation("last", "Returns the last element of the given sequence, raising an error if the sequence is empty.");

        TypeVariableScope tvScopeLastOrEmpty = TypeVariableScope.New();
        var lastOrEmpty = HostFunctionSignature.UnarySelf(
            tvScopeLastOrEmpty,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeLastOrEmpty)),
            Tau.TypeVariable("T", tvScopeLastOrEmpty),
            ["T"]
        );
        Functions.Add("lastOrEmpty", (lastOrEmpty, _ => _impl.LastOrEmpty(lastOrEmpty)));

        TypeVariableScope tvScopeLastOrDefault = TypeVariableScope.New();
        var lastOrDefault = HostFunctionSignature.BinarySelf(
            tvScopeLastOrDefault,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeLastOrDefault)),
            "default",
            Tau.TypeVariable("T", tvScopeLastOrDefault),
            Tau.TypeVariable("T", tvScopeLastOrDefault),
            ["T"]
        );
        Functions.Add("lastOrDefault", (lastOrDefault, _ => _impl.LastOrDefault(lastOrDefault)));
        AddDocumentation("lastOrDefault", "Returns the last element of the given sequence, or the specified default value if the sequence is empty.");

        // िrange(start: Num, count: Num): LazySeq<Num>
        var range = HostFunctionSignature.BinaryNonSelf(
            "start",
            Tau.Number,
            "count",
            Tau.Number,
            Tau.LazySequence(Tau.Number)
        );
        // The result is declared as a LazySequence of Number. Per the documentation, range(5, 3)
        // describes three numbers starting at 5.
        Functions.Add("range", (range, _ => _impl.Range(range)) );
        AddDocumentation("range", "Returns a lazy sequence of numbers starting from 'start' and containing 'count' numbers.");

        // िany(seq: Seq<𝟘>): Bool
        var any = HostFunctionSignature.UnarySelf(
            "seq",
            Tau.Sequence(Tau.Unknown),
            Tau.Boolean
        );
        // The element type is Tau.Unknown, which differs from the Tau.Any used by count, and no
        // type variable is declared because the result is always Boolean.
        Functions.Add("any", (any, _ => _impl.Any(any)) );
        AddDocumentation("any", "Returns true if the sequence contains any elements; otherwise, false.");

        // take accepts any sequence of T but always declares a LazySequence of T as its result,
        // whether or not the input was lazy. skip below does the same.
        TypeVariableScope tvScopeTake = TypeVariableScope.New();
        var take = HostFunctionSignature.BinarySelf(
            tvScopeTake,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeTake)),
            "count",
            Tau.Number,
            Tau.LazySequence(Tau.TypeVariable("T", tvScopeTake)),
            ["T"]
        );
        Functions.Add("take", (take, _ => _impl.Take(take)) );
        AddDocumentation("take", "Returns a sequence containing the first 'count' elements from the given sequence.");

        TypeVariableScope tvScopeSkip = TypeVariableScope.New();
        var skip = HostFunctionSignature.BinarySelf(
            tvScopeSkip,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeSkip)),
            "count",
            Tau.Number,
            Tau.LazySequence(Tau.TypeVariable("T", tvScopeSkip)),
            ["T"]
        );
        Functions.Add("skip", (skip, _ => _impl.Skip(skip)) );
        AddDocumentation("skip", "Returns a sequence with the first 'count' elements skipped from the given sequence.");

        // eval accepts any sequence of T and declares a MaterializedSequence of the same T. It is
        // the one function here whose declared result type is materialized, in contrast to the
        // lazy results of range, take, skip and flatten.
        TypeVariableScope tvScopeEval = TypeVariableScope.New();
        var eval = HostFunctionSignature.UnarySelf(
            tvScopeEval,
            "seq",
            Tau.Sequence(Tau.TypeVariable("T", tvScopeEval)),
            Tau.MaterializedSequence(Tau.TypeVariable("T", tvScopeEval)),
            ["T"]
        );
        Functions.Add("eval", (eval, _ => _impl.Eval(eval)) );
        AddDocumentation("eval", "Evaluates the given sequence and returns a sequence with the same elements, ensuring all lazy computations are executed.");

        // The input nests Sequence twice around one T. Flattening a Seq<Seq<Num>> is therefore
        // typed LazySeq<Num>, removing exactly one level of nesting.
        TypeVariableScope tvScopeFlatten = TypeVariableScope.New();
        var flatten = HostFunctionSignature.UnarySelf(
            tvScopeFlatten,
            "seq",
            Tau.Sequence(Tau.Sequence(Tau.TypeVariable("T", tvScopeFlatten))),
            Tau.LazySequence(Tau.TypeVariable("T", tvScopeFlatten)),
            ["T"]
        );
        Functions.Add("flatten", (flatten, _ => _impl.Flatten(flatten)));
        AddDocumentation("flatten", "Flattens a sequence of sequences into a single sequence containing all the elements.");

        // िjoin(seq: Seq<𝟙>, separator: Text): Text
        var join = HostFunctionSignature.BinarySelf(
            "seq",
            Tau.Sequence(Tau.UnknownPrimitive),
            "separator",
            Tau.Text,
            Tau.Text
        );
        // The elements must be UnknownPrimitive values and the separator is Text. The result is a
        // single Text.
        Functions.Add("join", (join, _ => _impl.Join(join)) );
        AddDocumentation("join", "Concatenates the elements of the sequence into a single text, separated by the specified separator.");

        // िsum(seq: Seq<Num?>): Num
        var sum = HostFunctionSignature.UnarySelf(
            "seq",
            Tau.Sequence(Tau.Nullable(Tau.Number)),
            Tau.Number
        );
        // Elements are Nullable(Number). Per the documentation, null entries are left out of the
        // total, so summing 1, null and 2 gives 3.
        Functions.Add("sum", (sum, _ => _impl.Sum(sum)) );
        AddDocumentation("sum", "Returns the sum of all non-null numbers in the given sequence.");

        // िencodeText(input: Text, encoding: Text): Binary
        var encodeText = HostFunctionSignature.BinarySelf(
            "input",
            Tau.Text,
            "encoding",
            Tau.Text,
            Tau.Binary
        );
        // The encoding is named by a Text argument, so the signature cannot tell a known encoding
        // name from an unknown one. decodeText below takes its encoding the same way.
        Functions.Add("encodeText", (encodeText, _ => _impl.EncodeText(encodeText)) );
        AddDocumentation("encodeText", "Encodes the given text into binary data using the specified encoding.");

        // िdecodeText(data: Binary, encoding: Text): Text
        var decodeText = HostFunctionSignature.BinarySelf(
            "data",
            Tau.Binary,
            "encoding",
            Tau.Text,
            Tau.Text
        );
        Functions.Add("decodeText", (decodeText, _ => _impl.DecodeText(decodeText)) );
        AddDocumentation("decodeText", "Decodes the given binary data into text using the specified encoding.");

        // िbase64Encode(data: Binary): Text
        var base64Encode = HostFunctionSignature.UnarySelf(
            "data",
            Tau.Binary,
            Tau.Text
        );
        // base64Encode and base64Decode move between Tau.Binary and Tau.Text. Text to be encoded
        // must first pass through encodeText to become Binary.
        Functions.Add("base64Encode", (base64Encode, _ => _impl.Base64Encode(base64Encode)) );
        AddDocumentation("base64Encode", "Encodes the given binary data into a Base64-encoded text string.");

        // िbase64Decode(base64: Text): Binary
        var base64Decode = HostFunctionSignature.UnarySelf(
            "base64",
            Tau.Text,
            Tau.Binary
        );
        Functions.Add("base64Decode", (base64Decode, _ => _impl.Base64Decode(base64Decode)) );
        AddDocumentation("base64Decode", "Decodes the given Base64-encoded text string into binary data.");

        // िhash(value: Any): Num
        var hash = HostFunctionSignature.UnaryNonSelf(
            "value",
            Tau.Any,
            Tau.Number
        );
        // hash accepts Tau.Any and returns a Number.
        Functions.Add("hash", (hash, _ => _impl.Hash(hash)) );
        AddDocumentation("hash", "Returns a hash code for the given value.");

        // िidentity<T>(x: T): T
        TypeVariableScope tvScopeIdentity = TypeVariableScope.New();
        // Input and output share one T, so the result type is exactly the argument's type.
        var identity = HostFunctionSignature.UnaryNonSelf(
            tvScopeIdentity,
            "x",
            Tau.TypeVariable("T", tvScopeIdentity),
            Tau.TypeVariable("T", tvScopeIdentity),
            ["T"]
        );
        Functions.Add("identity", (identity, _ => _impl.Identity(identity)));
        AddDocumentation("identity", "Returns the input value unchanged.");

        // िsleep(minMilliseconds: Num, maxMilliseconds: Num): Num
        var sleep = HostFunctionSignature.BinaryNonSelf(
            "minMilliseconds",
            Tau.Number,
            "maxMilliseconds",
            Tau.Number,
            Tau.Number
        );
        // The declared result is a Number rather than nothing, so a sleep call can appear inside
        // an expression.
        Functions.Add("sleep", (sleep, _ => _impl.Sleep(sleep)));
        AddDocumentation("sleep", "Pauses execution for a random duration between the specified minimum and maximum milliseconds.");

        // िunsafeCast<T>(x: 𝟘): T
        TypeVariableScope tvScopeUnsafeCast = TypeVariableScope.New();
        // T appears only in the return type, so nothing in the argument fixes it. The input is
        // Tau.Unknown, the same type used by any's elements.
        var unsafeCast = HostFunctionSignature.UnaryNonSelf(
            tvScopeUnsafeCast,
            "x",
            Tau.Unknown,
            Tau.TypeVariable("T", tvScopeUnsafeCast),
            ["T"]
        );
        Functions.Add("unsafeCast", (unsafeCast, _ => _impl.UnsafeCast(unsafeCast)));
        AddDocumentation("unsafeCast", "Casts the input value to the specified type without any type checking.");

        // িmemoize<T>(f: Text -> T): Text -> T
        var memoize = HostFunctionSignature.ParseSelf(
            "(f: (text -> T)) -> (text -> T)",
            ["T"]
        );
        // This signature is parsed from text by ParseSelf rather than assembled from Tau calls,
        // and no TypeVariableScope is created for it. The string names the parameter f and writes
        // text in lowercase inside the function types. The list ["T"] names the generic parameter.
        Functions.Add("memoize", (memoize, _ => _impl.Memoize(memoize)));
        AddDocumentation("memoize", "Returns a memoized version of the given function, caching results for each input.");

        // uncurry<A1, A2, R>(f: A1 -> A2 -> R): (A1, A2) -> R
        var uncurry = HostFunctionSignature.ParseSelf(
            "(f: (A1 -> (A2 -> R))) -> (A1, A2) -> R",
            ["A1", "A2", "R"]
        );
        // Parsed the same way, with three generic names. In the parameter, A1 -> (A2 -> R) is a
        // one-argument function returning another one-argument function, while (A1, A2) -> R is a
        // single two-argument function. So uncurry(f)(a, b) corresponds to f(a)(b).
        Functions.Add("uncurry", (uncurry, _ => _impl.Uncurry(uncurry)));
        AddDocumentation("uncurry", "Transforms a curried function into a function that takes multiple arguments.");
    }
}
