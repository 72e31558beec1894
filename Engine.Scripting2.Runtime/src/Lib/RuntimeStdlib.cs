/*
 * Implements the script runtime's built-in functions. Each public method takes a function
 * signature and returns a FunctionValue that wraps a private static Impl method through
 * HostedLibraryImplementer.Implement; Round alone builds a HostFunctionImplementation directly.
 * Most Impl methods coerce their arguments through Coerce and fall back to defaults such as empty
 * text or zero, so unusable input usually gives a default value; some functions throw
 * FunctionException instead. Sequence functions read rows asynchronously, often under the call
 * context's cancellation token, and the first/last family reads materialized sequences by index.
 * Shared state is limited to the singleton, one static random source and the cache each memoized
 * function owns.
 */
using System.Buffers;
using System.Collections.Immutable;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text;
using Engine.Scripting2.Lib;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;
using System.Web;
using System.Security.Cryptography;
using Jeffijoe.MessageFormat;

namespace Engine.Scripting2.Runtime.Lib;

using Value = Value;

/// <summary>
/// Stateless apart from its static fields, so the one Instance can serve every caller. The private
/// constructor stops any other instance from being created.
/// </summary>
internal class RuntimeStdlib : IStdlibImplementation<Value>
{
	public static RuntimeStdlib Instance { get; } = new();
	/// <summary>
	/// Every regex built in this class gets this match timeout. A pattern that runs longer throws
	/// RegexMatchTimeoutException rather than blocking the script.
	/// </summary>
	private const int RegexTimeoutMilliseconds = 500;
	
	/// <summary>
	/// A single generator shared by all calls to RandomImpl.
	/// </summary>
	private static readonly ThreadSafeRandom _random = new();

	private RuntimeStdlib()
	{
	}

	/// <summary>
	/// A value that is not a sequence counts as 0, because Otherwise supplies the number when
	/// ToSequence yields nothing. Otherwise, every row is counted by enumerating the rows under the
	/// call's cancellation token.
	/// </summary>
	private static async ValueTask<Value> CountImpl(Value sequence, IFunctionCallContext context)
	{
		var count = sequence.ToSequence()
			.Select(s => s.Rows().CountAsync(context.CancellationToken));
		return Value.CreateNumber(await count.Otherwise(0));
	}

	public Value Count(IFunctionSignature sig) =>
		new FunctionValue(HostedLibraryImplementer.Implement(CountImpl, sig));

	/// <summary>
	/// Each row is compared against all distinct rows kept so far, so the work grows with the
	/// square of the row count. Equality is whatever ValueComparer.EqualsAwait decides, so rows
	/// only need to compare equal there, not be the same object.
	/// </summary>
	private static async ValueTask<Value> CountDistinctImpl(Value sequence, IFunctionCallContext context)
	{
		if (!sequence.ToSequence().TryGetValue(out var s))
			return Value.CreateNumber(0);

		var distinct = new List<Value>();
		await foreach (var row in s.Rows().WithCancellation(context.CancellationToken))
		{
			// Stays false only when no kept row equals the current one. The first matching row
			// found ends the inner scan.
			var exists = false;
			for (var i = 0; i < distinct.Count; i++)
				if (await ValueComparer.EqualsAwait(distinct[i], row))
				{
					exists = true;
					break;
				}

			if (!exists)
				distinct.Add(row);
		}

		return Value.CreateNumber(distinct.Count);
	}

	public Value CountDistinct(IFunctionSignature sig) =>
		new FunctionValue(HostedLibraryImplementer.Implement(CountDistinctImpl, sig));

	/// <summary>
	/// Rows that do not coerce to a number still add 0 to the sum and still add 1 to the count. For
	/// example, 2, "x" and 4 give 6 / 3 = 2. A non-sequence or an empty sequence yields 0.
	/// </summary>
	private static async ValueTask<Value> AverageImpl(Value values, IFunctionCallContext context)
	{
		if (!values.ToSequence().TryGetValue(out var s))
			return Value.CreateNumber(0);

		decimal sum = 0;
		var count = 0;
		await foreach (var value in s.Rows().WithCancellation(context.CancellationToken))
		{
			sum += Coerce.ToNumber(value).Otherwise(0);
			count++;
		}

		// Guards the division. An empty sequence gives 0 rather than a DivideByZeroException.
		return Value.CreateNumber(count == 0 ? 0 : sum / count);
	}

	public Value Average(IFunctionSignature sig) =>
		new FunctionValue(HostedLibraryImplementer.Implement(AverageImpl, sig));

	/// <summary>
	/// Rounds up with Math.Ceiling, so 1.2 gives 2 and -1.2 gives -1. A value that is not a number
	/// is treated as 0.
	/// </summary>
	private static Value CeilImpl(Value value) =>
		Value.CreateNumber(Math.Ceiling(Coerce.ToNumber(value).Otherwise(0)));

	public Value Ceil(IFunctionSignature sig) =>
		new FunctionValue(HostedLibraryImplementer.Implement(CeilImpl, sig));

	/// <summary>
	/// When the value cannot be read as a date, the result is a DateTimeValue holding the default
	/// date rather than an error.
	/// </summary>
	private static Value DateImpl(Value value) =>
		Coerce.AsDateTime(value, out var date) ? new DateTimeValue(date) : new DateTimeValue(default);

	public Value Date(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(DateImpl, sig));

	/// <summary>
	/// The input must match the format exactly under the invariant culture. For example,
	/// "2021-03-04" with "yyyy-MM-dd" parses, while any extra or missing characters make the call
	/// throw FunctionException.
	/// </summary>
	private static Value ToDateImpl(Value input, Value format)
	{
		var inputString = Coerce.ToText(input).Otherwise("");
		var formatString = Coerce.ToText(format).Otherwise("");

		// Parse the input string using the given format
		if (DateTimeOffset.TryParseExact(inputString,
			    formatString,
			    CultureInfo.InvariantCulture,
			    DateTimeStyles.None,
			    out var dt))
			return new DateTimeValue(dt);

		throw new FunctionException("Couldn't parse given input with format to date");
	}
	public Value ToDate(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(ToDateImpl, sig));

	/// <summary>
	/// Uses DateTimeOffset.Now, so the result carries the local clock's offset.
	/// </summary>
	private static Value NowImpl() => new DateTimeValue(DateTimeOffset.Now);
	public Value Now(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(NowImpl, sig));

	/// <summary>
	/// Returns the current culture's name, which is the same culture Upper and Lower use for case
	/// mapping.
	/// </summary>
	private static Value GetLocaleImpl() => Value.CreateText(CultureInfo.CurrentCulture.Name);
	public Value GetLocale(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(GetLocaleImpl, sig));
	
	/// <summary>
	/// A null value formats to empty text before the pattern is looked at. Dates are tried first,
	/// and anything else is formatted as a number, with non-numbers becoming 0.
	/// </summary>
	private static Value FormatLocaleImpl(Value value, Value pattern, Value locale)
	{
		if (value.IsNull())
			return Value.CreateText("");
		
		var p = Coerce.ToText(pattern).Otherwise("");
		var culture = CultureInfo.InvariantCulture;
		var localeValue = Coerce.ToText(locale).Otherwise("");

		// Scans all known cultures for a case-insensitive name match. When none matches, the
		// invariant culture set above stays in effect.
		if (CultureInfo.GetCultures(CultureTypes.AllCultures).Any(c => string.Equals(c.Name, localeValue, StringComparison.CurrentCultureIgnoreCase)))
			culture = CultureInfo.GetCultureInfo(localeValue);
		
		if (Coerce.AsDateTime(value, out var dateValue))
		{
			return Value.CreateText(dateValue.ToString(p, culture));
		}
		else
		{
			var numberValue = Coerce.ToNumber(value).Otherwise(0);
			return Value.CreateText(numberValue.ToString(p, culture));
		}
	}

	public Value FormatLocale(IFunctionSignature sig) =>  new FunctionValue(HostedLibraryImplementer.Implement(FormatLocaleImpl, sig));
	
	/// <summary>
	/// Passes an empty locale, so unless that name matches a culture, the formatting uses the
	/// invariant culture.
	/// </summary>
	private static Value FormatImpl(Value value, Value format) => FormatLocaleImpl(value, format, Value.CreateText(""));
	public Value Format(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(FormatImpl, sig));
	
	/// <summary>
	/// Unlike most functions here, a value that cannot be read as a number throws a
	/// FunctionException naming its type instead of falling back to 0.
	/// </summary>
	private static async ValueTask<Value> ValImpl(Value value)
	{
		if (Coerce.AsNumber(value, out var number))
			return Value.CreateNumber(number);

		var type = await value.ToType();

		throw new FunctionException("The value of type " + type.Name + " could not be converted to number");
	}

	public Value Val(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(ValImpl, sig));

	/// <summary>
	/// Rows that are not numbers count as 0, so -3 and "x" give a maximum of 0. The flag any lets
	/// the first row always become the current value, even when it is negative.
	/// </summary>
	private static async ValueTask<Value> MaxImpl(Value values, IFunctionCallContext context)
	{
		if (!values.ToSequence().TryGetValue(out var s))
			return Value.CreateNumber(0);

		var any = false;
		decimal current = 0;
		await foreach (var value in s.Rows().WithCancellation(context.CancellationToken))
		{
			var num = Coerce.ToNumber(value).Otherwise(0);
			if (!any || num > current)
			{
				current = num;
				any = true;
			}
		}

		// Reached with any false only for an empty sequence, which yields 0.
		return Value.CreateNumber(any ? current : 0);
	}

	public Value Max(IFunctionSignature sig) =>
		new FunctionValue(HostedLibraryImplementer.Implement(MaxImpl, sig));

	/// <summary>
	/// Mirrors MaxImpl with the comparison reversed. Rows that are not numbers count as 0, and an
	/// empty or non-sequence input gives 0.
	/// </summary>
	private static async ValueTask<Value> MinImpl(Value values, IFunctionCallContext context)
	{
		if (!values.ToSequence().TryGetValue(out var s))
			return Value.CreateNumber(0);

		var any = false;
		decimal current = 0;
		await foreach (var value in s.Rows().WithCancellation(context.CancellationToken))
		{
			var num = Coerce.ToNumber(value).Otherwise(0);
			if (!any || num < current)
			{
				current = num;
				any = true;
			}
		}

		return Value.CreateNumber(any ? current : 0);
	}

	public Value Min(IFunctionSignature sig) =>
		new FunctionValue(HostedLibraryImplementer.Implement(MinImpl, sig));

	/// <summary>
	/// True exactly when Coerce.ToNumber produces a value, so this agrees with the cases where
	/// other functions would not fall back to 0.
	/// </summary>
	private static Value IsNumberImpl(Value value) => new BooleanValue(Coerce.ToNumber(value).IsSome);

	public Value IsNumber(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(IsNumberImpl, sig));

	/// <summary>
	/// Rounds down with Math.Floor, so -1.2 gives -2. A value that is not a number is treated as 0.
	/// </summary>
	private static Value FloorImpl(Value value) =>
		Value.CreateNumber(Math.Floor(Coerce.ToNumber(value).Otherwise(0)));

	public Value Floor(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(FloorImpl, sig));

	/// <summary>
	/// Scales the shared generator's draw between the two bounds through double arithmetic. For
	/// example, min 2, max 4 and a draw of 0.25 give 2 + 0.25 * 2 = 2.5. When min exceeds max, the
	/// result falls between them in the other direction.
	/// </summary>
	private static Value RandomImpl(Value minValue, Value maxValue)
	{
		var min = (double)Coerce.ToNumber(minValue).Otherwise(0);
		var max = (double)Coerce.ToNumber(maxValue).Otherwise(0);
		var val = min + _random.NextDouble() * (max - min);
		return Value.CreateNumber((decimal)val);
	}

	public Value Random(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(RandomImpl, sig));

	/// <summary>
	/// Produces the default hyphenated 36-character GUID text.
	/// </summary>
	private static Value GuidImpl() => Value.CreateText(System.Guid.NewGuid().ToString());
	public Value Guid(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(GuidImpl, sig));

	/// <summary>
	/// ToUpper without arguments uses the current culture's casing rules.
	/// </summary>
	private static Value UpperImpl(Value value) => Value.CreateText(Coerce.ToText(value).Otherwise("").ToUpper());

	public Value Upper(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(UpperImpl, sig));

	private static Value LenImpl(Value value) => Value.CreateNumber(Coerce.ToText(value).Otherwise("0").Length);

	public Value Len(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(LenImpl, sig));
	
	/// <summary>
	/// Uri.EscapeDataString percent-encodes every character outside the unreserved set, including
	/// spaces and slashes.
	/// </summary>
	private static Value UrlEncodeImpl(Value value) => Value.CreateText(Uri.EscapeDataString(Coerce.ToText(value).Otherwise("")));

	public Value UrlEncode(IFunctionSignature sig) =>
		new FunctionValue(HostedLibraryImplementer.Implement(UrlEncodeImpl, sig));

	/// <summary>
	/// HttpUtility.UrlDecode also turns '+' into a space, so it accepts form-encoded text as well
	/// as percent-encoded text.
	/// </summary>
	private static Value UrlDecodeImpl(Value value) => Value.CreateText(HttpUtility.UrlDecode(Coerce.ToText(value).Otherwise("")));

	public Value UrlDecode(IFunctionSignature sig) =>
		new FunctionValue(HostedLibraryImplementer.Implement(UrlDecodeImpl, sig));

	/// <summary>
	/// The number is cast to int, which truncates toward zero, and then to a char. Values outside
	/// the char range make Convert.ToChar throw OverflowException.
	/// </summary>
	private static Value ChrImpl(Value value)
	{
		if (Coerce.AsNumber(value, out var number))
			return Value.CreateText(Convert.ToChar((int)number).ToString());
		
		throw new FunctionException(value.IsNull() ? "Cannot call chr with a null argument" : "Cannot call chr with a non-number argument");
	}

	public Value Chr(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(ChrImpl, sig));

	/// <summary>
	/// Only a real null is replaced. Empty text or zero pass through unchanged.
	/// </summary>
	private static Value IsNullImpl(Value value, Value replacement)
	{
		return value.IsNull() ? replacement : value;
	}

	public Value IsNull(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(IsNullImpl, sig));

	/// <summary>
	/// The result is always text. A value that coerces to non-empty text is returned as that text.
	/// Otherwise the replacement is coerced to text, and a replacement that is not text becomes
	/// empty.
	/// </summary>
	private static Value IsNullOrEmptyImpl(Value value, Value replacement)
	{
		var textOrNull = Coerce.ToText(value).Otherwise("");
		if (!string.IsNullOrEmpty(textOrNull))
			return Value.CreateText(textOrNull);
		
		return Value.CreateText(Coerce.ToText(replacement).Otherwise(""));
	}
	
	public Value IsNullOrEmpty(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(IsNullOrEmptyImpl, sig));

	/// <summary>
	/// Plain ordinal string replacement of every occurrence. string.Replace throws
	/// ArgumentException when the search text is empty, so callers must pass a non-empty search.
	/// </summary>
	private static Value ReplaceImpl(Value value, Value search, Value replacement)
	{
		var valueText = Coerce.ToText(value).Otherwise("");
		var searchText = Coerce.ToText(search).Otherwise("");
		var replacementText = Coerce.ToText(replacement).Otherwise("");
		return Value.CreateText(valueText.Replace(searchText, replacementText));
	}

	public Value Replace(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(ReplaceImpl, sig));

	/// <summary>
	/// The pattern is compiled on each call. An invalid pattern throws ArgumentException, and a
	/// slow match throws when the timeout expires.
	/// </summary>
	private static Value RegexReplaceImpl(Value value, Value pattern, Value replacement)
	{
		var valueText = Coerce.ToText(value).Otherwise("");
		var patternText = Coerce.ToText(pattern).Otherwise("");
		var replacementText = Coerce.ToText(replacement).Otherwise("");
		// Replace internal $-patterns.
		return Value.CreateText(Regex.Replace(valueText, patternText, replacementText, RegexOptions.None, TimeSpan.FromMilliseconds(RegexTimeoutMilliseconds)));
	}

	public Value RegexReplace(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(RegexReplaceImpl, sig));

	private static Value RegexMatchImpl(Value value, Value pattern)
	{
		var valueText = Coerce.ToText(value).Otherwise("");
		var patternText = Coerce.ToText(pattern).Otherwise("");
		// A new Regex is built per call with the shared timeout. IsMatch only reports whether any
		// match exists.
		var reg = new Regex(patternText, RegexOptions.None, TimeSpan.FromMilliseconds(RegexTimeoutMilliseconds));
		return new BooleanValue(reg.IsMatch(valueText));
	}

	public Value RegexMatch(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(RegexMatchImpl, sig));

	/// <summary>
	/// Collects the text of every non-overlapping match in order. No match gives an empty sequence
	/// typed as text.
	/// </summary>
	private static Value RegexMatchesImpl(Value value, Value pattern)
	{
		var valueText = Coerce.ToText(value).Otherwise("");
		var patternText = Coerce.ToText(pattern).Otherwise("");
		var reg = new Regex(patternText, RegexOptions.None, TimeSpan.FromMilliseconds(RegexTimeoutMilliseconds));
		IEnumerable<Value> matches = reg.Matches(valueText).Cast<Match>().Select(m => Value.CreateText(m.Value));
		return Value.CreateSequence(new Sequence(matches.ToArray(), Tau.Text));
	}

	public Value RegexMatches(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(RegexMatchesImpl, sig));

	/// <summary>
	/// ToLower without arguments uses the current culture's casing rules.
	/// </summary>
	private static Value LowerImpl(Value value) => Value.CreateText(Coerce.ToText(value).Otherwise("").ToLower());

	public Value Lower(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(LowerImpl, sig));

	/// <summary>
	/// Takes up to count characters from the start. A negative count becomes 0 and a count past the
	/// end takes the whole text. For example, "hello" with 3 gives "hel", and a count of 2.9
	/// truncates to 2.
	/// </summary>
	private static Value LeftImpl(Value input, Value count)
	{
		var inputString = Coerce.ToText(input).Otherwise("");
		var n = (int)Coerce.ToNumber(count).Otherwise(0);
		n = n < 0 ? 0 : n;
		return Value.CreateText(inputString.Substring(0, Math.Min(n, inputString.Length)));
	}

	public Value Left(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(LeftImpl, sig));

	/// <summary>
	/// The start index is the length minus the clamped count. For example, "hello" with 3 gives l =
	/// 3 and a start of 2, so the result is "llo". A count of 10 returns all of "hello".
	/// </summary>
	private static Value RightImpl(Value input, Value count)
	{
		var inputString = Coerce.ToText(input).Otherwise("");
		var n = (int)Coerce.ToNumber(count).Otherwise(0);
		n = n < 0 ? 0 : n;
		var l = Math.Min(n, inputString.Length);
		return Value.CreateText(inputString.Substring(inputString.Length - Math.Min(n, inputString.Length), l));
	}

	public Value Right(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(RightImpl, sig));

	/// <summary>
	/// The index is zero-based. A negative index becomes 0, and an index past the end becomes the
	/// length, which yields empty text.
	/// </summary>
	private static Value MidImpl(Value input, Value index, Value count)
	{
		var inputString = Coerce.ToText(input).Otherwise("");
		var n = (int)Coerce.ToNumber(count).Otherwise(0);
		var s = (int)Coerce.ToNumber(index).Otherwise(0);
		n = n < 0 ? 0 : n;
		s = s < 0 ? 0 : Math.Min(s, inputString.Length);
		n = Math.Min(n, inputString.Length);
		// Clamping n to the remaining length after clamping s keeps Substring in range; with
		// "abc", s=1 and n=5, n becomes 3 and then 2, giving "bc".
		n = n > inputString.Length - s ? inputString.Length - s : n;
		return Value.CreateText(inputString.Substring(s, n));
	}

	public Value Mid(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(MidImpl, sig));
	
	/// <summary>
	/// Trim removes leading and trailing white space only.
	/// </summary>
	private static Value TrimImpl(Value input) => Value.CreateText(Coerce.ToText(input).Otherwise("").Trim());

	public Value Trim(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(TrimImpl, sig));
	
	/// <summary>
	/// Returns the zero-based position of the first ordinal match, or -1 when the text is absent.
	/// For example, "hello" and "l" give 2.
	/// </summary>
	private static Value InStrImpl(Value input, Value value)
	{
		var inputString = Coerce.ToText(input).Otherwise("");
		var valueString = Coerce.ToText(value).Otherwise("");
		return Value.CreateNumber(inputString.IndexOf(valueString, StringComparison.Ordinal));
	}

	public Value InStr(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(InStrImpl, sig));

	/// <summary>
	/// Empty input gives an empty sequence instead of a single empty element.
	/// </summary>
	private static Value SplitImpl(Value input, Value value)
	{
		var inputString = Coerce.ToText(input).Otherwise("");
		var valueString = Coerce.ToText(value).Otherwise("");

		if (string.IsNullOrEmpty(inputString))
			return Value.CreateSequence(new Sequence(Array.Empty<Value>(), Tau.Text));

		// Convert.ToChar(string) requires the separator to be exactly one character and throws
		// otherwise. For example, "a,b,,c" with "," gives "a", "b", "" and "c", keeping empty
		// pieces.
		var splitted = inputString.Split(Convert.ToChar(valueString))
			.Select(Value.CreateText);

		return Value.CreateSequence(new Sequence(splitted.ToArray(), Tau.Text));
	}

	public Value Split(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(SplitImpl, sig));

	/// <summary>
	/// Splits the same way as SplitImpl, with the same one-character separator rule. Each piece is
	/// wrapped in a record whose single field "value" holds the text.
	/// </summary>
	private static Value SplitToTableImpl(Value input, Value value)
	{
		var inputString = Coerce.ToText(input).Otherwise("");
		var valueString = Coerce.ToText(value).Otherwise("");

		if (string.IsNullOrEmpty(inputString))
			return Value.CreateSequence(new Sequence(Array.Empty<Value>(), Tau.Text));

		var splitted = inputString.Split(Convert.ToChar(valueString)).Select(tv => Value.CreateRecord(new Record(ImmutableDictionary<string, Value>.Empty.Add("value", Value.CreateText(tv))))).ToArray();

		return Value.CreateSequence(new Sequence(splitted.ToArray(), Tau.ClosedRecord(("value",Tau.Text))));
	}

	public Value SplitToTable(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(SplitToTableImpl, sig));

	/// <summary>
	/// Computed in double and converted back to decimal, so 2 and 10 give 1024. A NaN, infinite or
	/// oversized result makes the decimal conversion throw OverflowException.
	/// </summary>
	private static Value PowImpl(Value input, Value value)
	{
		var left = Coerce.ToNumber(input).Otherwise(0);
		var right = Coerce.ToNumber(value).Otherwise(0);
		return Value.CreateNumber((decimal)Math.Pow((double)left, (double)right));
	}

	public Value Pow(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(PowImpl, sig));

	/// <summary>
	/// Text coercion is tried first. Only values that do not coerce to text are rendered through
	/// ValueToStringVisitor.
	/// </summary>
	private static async ValueTask<Value> StrImpl(Value input) => 
		await Coerce.ToText(input).Select(Value.CreateText).OtherwiseTask(async () => Value.CreateText(await input.Accept(ValueToStringVisitor.Instance)));

	public Value Str(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(StrImpl, sig));

	/// <summary>
	/// Takes a raw argument list so the digit count can be left out, in which case it defaults to
	/// 0. Math.Round on decimal rounds midpoints to even, so 2.5 gives 2 and 3.5 gives 4. Digits
	/// outside 0 to 28 throw.
	/// </summary>
	private static Value RoundImpl(IReadOnlyList<Value> args)
	{
		var number = Coerce.ToNumber(args[0]).Otherwise(0);
		var digits = args.Count > 1 ? (int)Coerce.ToNumber(args[1]).Otherwise(0) : 0;
		return Value.CreateNumber(Math.Round(number, digits));
	}

	public Value Round(IFunctionSignature sig) => new FunctionValue(new HostFunctionImplementation(args => RoundImpl(args).ToValueTask(), sig));

	/// <summary>
	/// Each channel is truncated to int and clamped to 0 to 255, then written as two uppercase hex
	/// digits. For example, 300, -5 and 16 give "#FF0010".
	/// </summary>
	private static Value RgbImpl(Value red, Value green, Value blue)
	{
		var r = Normalize((int)Coerce.ToNumber(red).Otherwise(0));
		var g = Normalize((int)Coerce.ToNumber(green).Otherwise(0));
		var b = Normalize((int)Coerce.ToNumber(blue).Otherwise(0));

		return Value.CreateText($"#{r:X2}{g:X2}{b:X2}");

		int Normalize(int v) => Math.Min(255, Math.Max(0, v));
	}

	public Value Rgb(IFunctionSignature sig) =>
		new FunctionValue(HostedLibraryImplementer.Implement(RgbImpl, sig));

	/// <summary>
	/// Produces an empty sequence that keeps the input's element type when the input is a sequence,
	/// and uses Tau.Any otherwise.
	/// </summary>
	private static ValueTask<Value> EmptyImpl(Value seq)
	{
		var tau = Tau.Any;
		if(seq.ToSequence().TryGetValue(out var sequence))
			tau = sequence.ElementType;
		return Value.CreateSequence(new Sequence(Array.Empty<Value>(), tau)).ToValueTask();
	}

	public Value Empty(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(EmptyImpl, sig));

	/// <summary>
	/// A materialized sequence is read by index, and other sequences are read only up to their
	/// first row. A null result means nothing was found, which throws with a message that tells a
	/// null input from an empty sequence.
	/// </summary>
	private static async ValueTask<Value> FirstImpl(Value seq, IFunctionCallContext context)
	{
		Value? value = null;
		if (seq.ToSequence().TryGetValue(out var sequence))
		{
			if (sequence.IsMaterialized(out var materializedSequence))
				value = materializedSequence.Count == 0 ? null : materializedSequence[0];
			else
				value = await sequence.Rows().FirstOrDefaultAsync(context.CancellationToken);
		}

		if (value is not null)
			return value;

		throw new FunctionException(seq.IsNull() ? "Cannot use first() on null" : "Can not use first() on an empty sequence.");
	}

	public Value First(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(FirstImpl, sig));

	/// <summary>
	/// Same lookup as FirstImpl, but a missing value, a non-sequence or an empty sequence returns
	/// Value.Null instead of throwing.
	/// </summary>
	private static async ValueTask<Value> FirstOrNullImpl(Value seq, IFunctionCallContext context)
	{
		Value? value = null;
		if (seq.ToSequence().TryGetValue(out var sequence))
		{
			if (sequence.IsMaterialized(out var materializedSequence))
				value = materializedSequence.Count == 0 ? null : materializedSequence[0];
			else
				value = await sequence.Rows().FirstOrDefaultAsync(context.CancellationToken);
		}

		return value ?? Value.Null;
	}

	public Value FirstOrNull(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(FirstOrNullImpl, sig));

	/// <summary>
	/// For a lazy sequence, LastOrDefaultAsync enumerates every row to reach the last one, while a
	/// materialized sequence is read at its final index.
	/// </summary>
	private static async ValueTask<Value> LastOrNullImpl(Value seq, IFunctionCallContext context)
	{
		Value? value = null;
		if (seq.ToSequence().TryGetValue(out var sequence))
		{
			if (sequence.IsMaterialized(out var materializedSequence))
				value = materializedSequence.Count == 0 ? null : materializedSequence[^1];
			else
				value = await sequence.Rows().LastOrDefaultAsync(context.CancellationToken);
		}

		return value ?? Value.Null;
	}

	public Value LastOrNull(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(LastOrNullImpl, sig));

	/// <summary>
	/// Delegates to FirstOrNullImpl, so an empty input gives Value.Null.
	/// </summary>
	private static async ValueTask<Value> FirstOrEmptyImpl(Value seq, IFunctionCallContext context) => await FirstOrNullImpl(seq, context);

	public Value FirstOrEmpty(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(FirstOrEmptyImpl, sig));

	/// <summary>
	/// Returns the caller's default when the input is not a sequence or has no rows. The default is
	/// returned as given and is not coerced.
	/// </summary>
	private static async ValueTask<Value> FirstOrDefaultImpl(Value seq, Value defaultValue)
	{
		Value? value = null;
		if (seq.ToSequence().TryGetValue(out var sequence))
		{
			if (sequence.IsMaterialized(out var materializedSequence))
				value = materializedSequence.Count == 0 ? null : materializedSequence[0];
			else
				value = await sequence.Rows().FirstOrDefaultAsync();
		}

		return value ?? defaultValue;
	}

	public Value FirstOrDefault(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(FirstOrDefaultImpl, sig));

	/// <summary>
	/// A lazy sequence is checked by AnyAsync, which stops after the first row. A non-sequence is
	/// always false.
	/// </summary>
	private static async ValueTask<Value> AnyImpl(Value seq)
	{
		if (seq.ToSequence().TryGetValue(out var sequence))
		{
			if (sequence.IsMaterialized(out var materializedSequence))
				return new BooleanValue(materializedSequence.Count != 0);

			return new BooleanValue(await sequence.Rows().AnyAsync());
		}

		return Value.False;
	}

	public Value Any(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(AnyImpl, sig));

	/// <summary>
	/// Mirrors FirstImpl at the other end. Lazy sequences are enumerated in full, and a missing
	/// last value throws with a null-specific or empty-specific message.
	/// </summary>
	private static async ValueTask<Value> LastImpl(Value sequence, IFunctionCallContext context)
	{
		Value? value = null;
		if (sequence.ToSequence().TryGetValue(out var seq))
		{
			if (seq.IsMaterialized(out var materializedSequence))
				value = materializedSequence.Count == 0 ? null : materializedSequence[^1];
			else
				value = await seq.Rows().LastOrDefaultAsync(context.CancellationToken);
		}

		if (value is not null)
			return value;

		throw new FunctionException(sequence.IsNull() ? "can not use last() on null." : "can not use last on a empty sequence.");
	}

	public Value Last(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(LastImpl, sig));

	/// <summary>
	/// Delegates to LastOrNullImpl, so an empty input gives Value.Null.
	/// </summary>
	private static ValueTask<Value> LastOrEmptyImpl(Value sequence, IFunctionCallContext context) => LastOrNullImpl(sequence, context);

	public Value LastOrEmpty(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(LastOrEmptyImpl, sig));

	/// <summary>
	/// Like FirstOrDefaultImpl but for the final row. Lazy sequences are read to the end under the
	/// call's cancellation token.
	/// </summary>
	private static async ValueTask<Value> LastOrDefaultImpl(Value seq, Value defaultValue, IFunctionCallContext context)
	{
		Value? value = null;
		if (seq.ToSequence().TryGetValue(out var sequence))
		{
			if (sequence.IsMaterialized(out var materializedSequence))
				value = materializedSequence.Count == 0 ? null : materializedSequence[^1];
			else
				value = await sequence.Rows().LastOrDefaultAsync(context.CancellationToken);
		}

		return value ?? defaultValue;
	}

	public Value LastOrDefault(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(LastOrDefaultImpl, sig));

	/// <summary>
	/// The skip is applied lazily to the rows and keeps the element type. A value that is not a
	/// sequence is returned unchanged.
	/// </summary>
	private static Value SkipImpl(Value sequence, Value count)
	{
		var number = (int)Coerce.ToNumber(count).Otherwise(0);

		if (sequence.ToSequence().TryGetValue(out var seq))
			return Value.CreateSequence(new Sequence(seq.Rows().Skip(number), seq.ElementType));

		return sequence;
	}

	public Value Skip(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(SkipImpl, sig));

	/// <summary>
	/// Like SkipImpl, the take is lazy, keeps the element type and returns a non-sequence
	/// unchanged.
	/// </summary>
	private static Value TakeImpl(Value sequence, Value count)
	{
		var number = (int)Coerce.ToNumber(count).Otherwise(0);

		if (sequence.ToSequence().TryGetValue(out var seq))
			return Value.CreateSequence(new Sequence(seq.Rows().Take(number), seq.ElementType));

		return sequence;
	}

	public Value Take(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(TakeImpl, sig));
	
	/// <summary>
	/// Forces a lazy sequence into a list, so later reads do not re-run its source. A sequence that
	/// is already materialized, or a non-sequence, comes back as the same value.
	/// </summary>
	private static async ValueTask<Value> EvalImpl(Value sequence, IFunctionCallContext context)
	{
		if (sequence.ToSequence().TryGetValue(out var seq))
		{
			if(seq.IsMaterialized(out _))
				return sequence;

			var rows = await seq.Rows().ToListAsync(context.CancellationToken);
			return Value.CreateSequence(new Sequence(rows, seq.ElementType));
		}

		return sequence;
	}

	public Value Eval(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(EvalImpl, sig));

	/// <summary>
	/// Rows that are themselves sequences have their rows concatenated in order, and other rows are
	/// dropped by Choose. The work stays lazy and the element type becomes Tau.Unknown. A
	/// non-sequence input throws.
	/// </summary>
	private static Value FlattenImpl(Value sequence, IFunctionSignature signature)
	{
		if (sequence.ToSequence().TryGetValue(out var seq))
		{
			var queries = seq.Rows()
				.Choose(r => r.ToSequence()).SelectMany(s => s.Rows());
			
			return Value.CreateSequence(new Sequence(queries, Tau.Unknown));
		}
		
		throw new FunctionException("Value is not a sequence.");
	}

	public Value Flatten(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(FlattenImpl, sig));

	/// <summary>
	/// The separator is written only before an item that coerces to text, so items that do not
	/// coerce are skipped without a separator. A non-sequence input throws FunctionException.
	/// </summary>
	private static async ValueTask<Value> JoinImpl(Value sequence, Value separatorValue, IFunctionCallContext context)
	{
		var separator = Coerce.ToText(separatorValue).Otherwise("");
		
		if (sequence.ToSequence().TryGetValue(out var seq))
		{
			var sb = new StringBuilder();
			// Handling the first row apart from the loop keeps the separator from being written
			// before the first item.
			await using var enumerator = seq.Rows().WithCancellation(context.CancellationToken).GetAsyncEnumerator();
			if (await enumerator.MoveNextAsync())
			{
				if (Coerce.ToText(enumerator.Current).TryGetValue(out var firstText))
					sb.Append(firstText);

				while (await enumerator.MoveNextAsync())
				{
					if (Coerce.ToText(enumerator.Current).TryGetValue(out var t))
					{
						sb.Append(separator);
						sb.Append(t);
					}
				}
			}

			return Value.CreateText(sb.ToString());
		}
		
		throw new FunctionException(sequence.IsNull() ? "Can not use join() on null" : "Can not use join on a non-sequence value.");
	}

	public Value Join(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(JoinImpl, sig));

	/// <summary>
	/// Produces count consecutive integers starting at from, so 3 and 4 give 3, 4, 5 and 6. A
	/// negative count becomes 0. Enumerable.Range throws when the last value would pass
	/// int.MaxValue.
	/// </summary>
	private static Value RangeImpl(Value fromValue, Value countValue)
	{
		var from = (int)Coerce.ToNumber(fromValue).Otherwise(0);
		var count = Math.Max(0, (int)Coerce.ToNumber(countValue).Otherwise(0));

		return Value.CreateSequence(new Sequence(Enumerable.Range(from, count).Select(i => Value.CreateNumber(i))
			.ToAsyncEnumerable(), Tau.Number));
	}

	public Value Range(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(RangeImpl, sig));

	/// <summary>
	/// Choose drops rows that are not numbers instead of counting them as 0, which matters for
	/// Average but not for a sum. A non-sequence sums to 0.
	/// </summary>
	private static async ValueTask<Value> SumImpl(Value seqValue) =>
		Value.CreateNumber(await seqValue.ToSequence()
				.Select(seq => seq.Rows())
				.Select(rows => rows.Choose(Coerce.ToNumber).SumAsync())
				.Otherwise(0M));

	public Value Sum(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(SumImpl, sig));
	
	private static Encoding GetEncoding(string codepage)
	{
		// The name or alias is resolved by Encoding.GetEncoding in any case, and the result must
		// match a registered encoding's code page; otherwise NotSupportedException is thrown.
		Encoding? encoding;
		try
		{
			encoding = Encoding.GetEncoding(codepage);
		}
		catch (ArgumentException)
		{
			encoding = null;
		}

		// Checks that the resolved code page is one Encoding.GetEncodings lists, so an encoding
		// object that is not in that list is also rejected.
		if (encoding == null || Encoding.GetEncodings().FirstOrDefault(e => e.CodePage == encoding.CodePage) == null)
			throw new NotSupportedException($"The encoding {codepage} is not supported.");

		return encoding;
	}

	/// <summary>
	/// Empty text or an empty code page returns empty binary before the encoding is resolved. An
	/// unknown code page therefore throws only when there is text to encode.
	/// </summary>
	private static Value EncodeTextImpl(Value textValue, Value codepageValue)
	{
		var text = Coerce.ToText(textValue).Otherwise("");
		var codepage = Coerce.ToText(codepageValue).Otherwise("");

		if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(codepage))
			return Value.CreateBinary(Binary.Empty);
		
		return Value.CreateBinary(new InMemoryBinary(GetEncoding(codepage).GetBytes(text)));
	}

	public Value EncodeText(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(EncodeTextImpl, sig));
	
	/// <summary>
	/// Resolves the encoding before reading the data, so an unknown code page throws even for empty
	/// data. This StreamReader constructor also honours a byte order mark at the start of the data.
	/// </summary>
	private static async ValueTask<Value> DecodeTextImpl(Value dataValue, Value codepageValue)
	{
		var data = dataValue.ToBinary().Otherwise(Binary.Empty);
		var codepage = Coerce.ToText(codepageValue).Otherwise("");

		var encoding = GetEncoding(codepage);
		
		using var stream = await data.Read();
		using var reader = new StreamReader(stream, encoding);
		return Value.CreateText(await reader.ReadToEndAsync());
	}

	public Value DecodeText(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(DecodeTextImpl, sig));

	/// <summary>
	/// The pooled buffer may be larger than size, so only the first read bytes are encoded. A
	/// single Read that returns fewer bytes than size throws instead of reading again. The buffer
	/// is returned to the pool in every case.
	/// </summary>
	private static string ConvertStreamToBase64(Stream stream, int size)
	{
		var buffer = ArrayPool<byte>.Shared.Rent(size);
		try
		{
			var read = stream.Read(buffer, 0, size);
			if (read != size)
				throw new InvalidOperationException("Could not read the entire file.");
			
			return Convert.ToBase64String(buffer, 0, read);
		}
		finally
		{
			ArrayPool<byte>.Shared.Return(buffer, false);
		}
	}

	private static async ValueTask<Value> Base64EncodeImpl(Value data)
	{
		using var stream = await data.ToBinary().Otherwise(Binary.Empty).Read();

		// A seekable stream with a known length that fits in an int takes the pooled single-read
		// path. Other streams are copied into memory first.
		if(stream.CanSeek && stream.Length < int.MaxValue)
			return Value.CreateText(ConvertStreamToBase64(stream, (int)stream.Length));

		using var memoryStream = new MemoryStream();
		
		await stream.CopyToAsync(memoryStream);
		
		var bytes = memoryStream.ToArray();

		return Value.CreateText(Convert.ToBase64String(bytes));
	}

	public Value Base64Encode(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(Base64EncodeImpl, sig));

	/// <summary>
	/// Text that is not valid Base64 makes Convert.FromBase64String throw FormatException. A value
	/// that is not text gives empty binary.
	/// </summary>
	private static Value Base64DecodeImpl(Value text)
	{
		var maybeText = Coerce.ToText(text);
		var maybeBytes = maybeText.Select(Convert.FromBase64String);
		var data = maybeBytes.Select<Binary>(bytes => new InMemoryBinary(bytes))
			.Otherwise(Binary.Empty);

		return Value.CreateBinary(data);
	}
	
	public Value Base64Decode(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(Base64DecodeImpl, sig));

	/// <summary>
	/// Returns whatever number ValueHash.GetHashAsync computes for the value.
	/// </summary>
	private static async ValueTask<Value> HashImpl(Value value) =>
		Value.CreateNumber(await ValueHash.GetHashAsync(value));

	public Value Hash(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(HashImpl, sig));

	/// <summary>
	/// Returns its argument unchanged. The signature given at registration decides how the result
	/// is typed.
	/// </summary>
	private static ValueTask<Value> IdentityImpl(Value value) => new(value);

	public Value Identity(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(IdentityImpl, sig));

	/// <summary>
	/// Returns its argument unchanged, like IdentityImpl. Only the signature supplied at
	/// registration differs.
	/// </summary>
	private static ValueTask<Value> UnsafeCastImpl(Value value) => new(value);

	public Value UnsafeCast(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(UnsafeCastImpl, sig));

	/// <summary>
	/// Each call creates its own cache dictionary, which lives as long as the returned function
	/// value. Only values that are functions can be memoized; anything else throws.
	/// </summary>
	private static ValueTask<Value> MemoizeImpl(Value funcValue, IFunctionCallContext context, IFunctionSignature signature)
	{
		if (funcValue.IsFunction(out var funcImpl))
		{
			var dict = new System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<Task<Value>>>();
			Value result = new FunctionValue(new FuncFunctionImplementation(signature,
				async (args, funcContext, sig) =>
				{
					// The cache key combines every argument's type name and text form, so calls
					// share a cached result only when all their arguments match.
					var keyBuilder = new StringBuilder();
					foreach (var arg in args)
					{
						var argText = Coerce.AsText(arg, out var fargs) ? fargs : await arg.Accept(ValueToStringVisitor.Instance);
						// The length prefix before each argument's text keeps argument boundaries
						// unambiguous, so different argument lists cannot join into the same key.
						keyBuilder.Append((await arg.ToType()).Name).Append('|').Append(argText.Length).Append(':').Append(argText);
					}
					var key = keyBuilder.ToString();
					// Lazy makes concurrent callers with the same key share one underlying call.
					// The stored task is kept even if it faults, so later calls with that key see
					// the same outcome.
					return await dict
						.GetOrAdd(key, _ => new Lazy<Task<Value>>(() => funcImpl.Call(args, funcContext, sig).AsTask()))
						.Value;
				}));
			return new ValueTask<Value>(result);
		}
		
		throw new FunctionException("Could not memoize the given value as it is not a function.");
	}

	public Value Memoize(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(MemoizeImpl, sig));
	public Value Uncurry(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(UncurryImpl, sig));

	/// <summary>
	/// The returned function takes two arguments. It calls the wrapped function with the first
	/// argument, expects a function back, and calls that with the second argument.
	/// </summary>
	private static Value UncurryImpl(Value funcValue, IFunctionSignature signature)
	{
		if (funcValue.IsFunction(out var funcImpl))
		{
			Value result = new FunctionValue(new FuncFunctionImplementation(signature,
				async (args, context, sig) =>
				{
					if((await funcImpl.Call([args[0]], context, sig)).IsFunction(out var funcImpl2))
						return await funcImpl2.Call([args[1]], context, sig);
                    
					throw new FunctionException("Could not uncurry the given value as the first call did not return a function.");
				}));

			return result;
		}
		
		throw new FunctionException("Could not uncurry the given value as it is not a function.");
	}

	/// <summary>
	/// Negative bounds become 0 and swapped bounds are reordered. Random.Next excludes the upper
	/// bound, except that equal bounds return that value. The delay can be cancelled through the
	/// call context, and the chosen milliseconds are returned.
	/// </summary>
	private static async ValueTask<Value> SleepImpl(Value minMilliseconds, Value maxMilliseconds, IFunctionCallContext context)
	{
		var min = (int)Coerce.ToNumber(minMilliseconds).Otherwise(0);
		var max = (int)Coerce.ToNumber(maxMilliseconds).Otherwise(0);

		min = Math.Max(0, min);
		max = Math.Max(0, max);

		if(min > max)
			(min, max) = (max, min);

		var random = new Random(DateTime.Now.Millisecond);
		var sleepTimeInMilliseconds = random.Next(min, max);
		
		await Task.Delay(sleepTimeInMilliseconds, context.CancellationToken);

		return Value.CreateNumber(sleepTimeInMilliseconds);
	}

	public Value Sleep(IFunctionSignature sig) => new FunctionValue(HostedLibraryImplementer.Implement(SleepImpl, sig));
}
