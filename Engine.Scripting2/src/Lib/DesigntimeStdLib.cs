/*
 * Supplies an implementation of the standard library contract in which every function entry point
 * is the identity on its signature: given an IFunctionSignature it hands back that same object and
 * does nothing else. The contract is generic over the result type, and here that type is
 * IFunctionSignature, so whatever a caller passes in for a library function comes back as that
 * function's value. No function behavior is involved. A single shared instance serves all callers,
 * and it holds no state.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib;

/// <summary>
/// The generic argument makes IFunctionSignature the parameter and return type of every member.
/// Because the contract is an interface, each function added to it needs one more pass-through
/// member here.
/// </summary>
internal class DesigntimeStdLib : IStdlibImplementation<IFunctionSignature>
{
	/// <summary>
	/// This is the only instance. It is created once when the type initializes, and since the class
	/// has no fields there is nothing in it for callers to change.
	/// </summary>
	public static DesigntimeStdLib Instance { get; } = new DesigntimeStdLib();

	/// <summary>
	/// The constructor is private so that Instance stays the only object of this type.
	/// </summary>
	private DesigntimeStdLib()
	{
	}

	/// <summary>
	/// Every member below follows this pattern. The argument is returned as is, without being
	/// copied or checked, so a null argument comes back as null.
	/// </summary>
	public IFunctionSignature Right(IFunctionSignature sig) => sig;
	public IFunctionSignature Guid(IFunctionSignature sig) => sig;
	public IFunctionSignature Lower(IFunctionSignature sig) => sig;
	public IFunctionSignature Len(IFunctionSignature sig) => sig;
	public IFunctionSignature UrlEncode(IFunctionSignature sig) => sig;
	public IFunctionSignature UrlDecode(IFunctionSignature sig) => sig;
	public IFunctionSignature Val(IFunctionSignature sig) => sig;
	public IFunctionSignature Date(IFunctionSignature sig) => sig;
	public IFunctionSignature ToDate(IFunctionSignature sig) => sig;
	public IFunctionSignature Now(IFunctionSignature sig) => sig;
	public IFunctionSignature Chr(IFunctionSignature sig) => sig;
	public IFunctionSignature IsNumber(IFunctionSignature sig) => sig;
	public IFunctionSignature Max(IFunctionSignature sig) => sig;
	public IFunctionSignature Min(IFunctionSignature sig) => sig;
	public IFunctionSignature Replace(IFunctionSignature sig) => sig;
	public IFunctionSignature IsNull(IFunctionSignature sig) => sig;
	public IFunctionSignature IsNullOrEmpty(IFunctionSignature sig) => sig;
	public IFunctionSignature RegexReplace(IFunctionSignature sig) => sig;
	public IFunctionSignature RegexMatch(IFunctionSignature sig) => sig;
	public IFunctionSignature RegexMatches(IFunctionSignature sig) => sig;
	public IFunctionSignature Left(IFunctionSignature sig) => sig;
	public IFunctionSignature Upper(IFunctionSignature sig) => sig;
	public IFunctionSignature Count(IFunctionSignature sig) => sig;
	public IFunctionSignature CountDistinct(IFunctionSignature sig) => sig;
	public IFunctionSignature Average(IFunctionSignature sig) => sig;
	public IFunctionSignature Ceil(IFunctionSignature sig) => sig;
	public IFunctionSignature Floor(IFunctionSignature sig) => sig;
	public IFunctionSignature Random(IFunctionSignature sig) => sig;
	public IFunctionSignature Format(IFunctionSignature sig) => sig;
	public IFunctionSignature FormatLocale(IFunctionSignature sig) => sig;
	public IFunctionSignature GetLocale(IFunctionSignature sig) => sig;
	public IFunctionSignature Mid(IFunctionSignature sig) => sig;
	public IFunctionSignature Trim(IFunctionSignature sig) => sig;
	public IFunctionSignature InStr(IFunctionSignature sig) => sig;
	public IFunctionSignature Split(IFunctionSignature sig) => sig;
	public IFunctionSignature SplitToTable(IFunctionSignature sig) => sig;
	public IFunctionSignature Pow(IFunctionSignature sig) => sig;
	public IFunctionSignature Str(IFunctionSignature sig) => sig;
	public IFunctionSignature Rgb(IFunctionSignature sig) => sig;
	public IFunctionSignature Round(IFunctionSignature sig) => sig;
	public IFunctionSignature Empty(IFunctionSignature sig) => sig;
	public IFunctionSignature First(IFunctionSignature sig) => sig;
	public IFunctionSignature FirstOrNull(IFunctionSignature sig) => sig;
	public IFunctionSignature LastOrNull(IFunctionSignature sig) => sig;
	public IFunctionSignature FirstOrEmpty(IFunctionSignature sig) => sig;
	public IFunctionSignature FirstOrDefault(IFunctionSignature sig) => sig;
	public IFunctionSignature Any(IFunctionSignature sig) => sig;
	public IFunctionSignature EncodeText(IFunctionSignature sig) => sig;
	public IFunctionSignature DecodeText(IFunctionSignature sig) => sig;
	public IFunctionSignature Base64Encode(IFunctionSignature sig) => sig;
	public IFunctionSignature Base64Decode(IFunctionSignature sig) => sig;
	public IFunctionSignature Last(IFunctionSignature sig) => sig;
	public IFunctionSignature LastOrEmpty(IFunctionSignature sig) => sig;
	public IFunctionSignature LastOrDefault(IFunctionSignature sig) => sig;
	public IFunctionSignature Skip(IFunctionSignature sig) => sig;
	public IFunctionSignature Take(IFunctionSignature sig) => sig;
	/// <summary>
	/// Eval, UnsafeCast, Memoize and Sleep keep the same rule. Nothing is evaluated, cast, cached
	/// or delayed here; only the signature passes through.
	/// </summary>
	public IFunctionSignature Eval(IFunctionSignature sig) => sig;
	public IFunctionSignature Join(IFunctionSignature sig) => sig;
	public IFunctionSignature Flatten(IFunctionSignature sig) => sig;
	public IFunctionSignature Sum(IFunctionSignature sig) => sig;
	public IFunctionSignature Range(IFunctionSignature sig) => sig;
	public IFunctionSignature Hash(IFunctionSignature sig) => sig;
	public IFunctionSignature Identity(IFunctionSignature sig) => sig;
	public IFunctionSignature UnsafeCast(IFunctionSignature sig) => sig;
	public IFunctionSignature Memoize(IFunctionSignature sig) => sig;
	public IFunctionSignature Uncurry(IFunctionSignature sig) => sig;
	public IFunctionSignature Sleep(IFunctionSignature sig) => sig;
}
