/*
 * Declares the standard library as one member per function. Each member receives a function
 * signature and produces a TImpl, so one implementer supplies every function in whatever form
 * TImpl is. The interface fixes no behaviour for any function; that lies entirely with the
 * implementer. Because TImpl is only returned, it is declared covariant.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib;

/// <summary>
/// With out TImpl, an implementation producing a derived type can be used where one producing a
/// base type is expected.
/// </summary>
public interface IStdlibImplementation<out TImpl>
{

    TImpl Count(IFunctionSignature sig);
    TImpl CountDistinct(IFunctionSignature sig);
    TImpl Average(IFunctionSignature sig);
    TImpl Ceil(IFunctionSignature sig);
    TImpl Floor(IFunctionSignature sig);
    TImpl Random(IFunctionSignature sig);
    TImpl Format(IFunctionSignature sig);
    TImpl FormatLocale(IFunctionSignature sig);
    TImpl GetLocale(IFunctionSignature sig);
    TImpl Upper(IFunctionSignature sig);
    TImpl Lower(IFunctionSignature sig);
    TImpl Len(IFunctionSignature sig);
    TImpl UrlEncode(IFunctionSignature sig);
    TImpl UrlDecode(IFunctionSignature sig);
    TImpl Val(IFunctionSignature sig);
    TImpl Date(IFunctionSignature sig);
    TImpl ToDate(IFunctionSignature sig);
    TImpl Now(IFunctionSignature sig);
    TImpl Chr(IFunctionSignature sig);
    TImpl IsNumber(IFunctionSignature sig);
    TImpl Max(IFunctionSignature sig);
    TImpl Min(IFunctionSignature sig);
    TImpl Replace(IFunctionSignature sig);
    TImpl IsNull(IFunctionSignature sig);
    TImpl RegexReplace(IFunctionSignature sig);
    TImpl RegexMatches(IFunctionSignature sig);
    TImpl Left(IFunctionSignature sig);
    TImpl Right(IFunctionSignature sig);
    TImpl RegexMatch(IFunctionSignature sig);
    TImpl Guid(IFunctionSignature sig);
    TImpl Mid(IFunctionSignature sig);
    TImpl Trim(IFunctionSignature sig);
    TImpl InStr(IFunctionSignature sig);
    TImpl Split(IFunctionSignature sig);
    /// <summary>
    /// The upgrader rewrites `split(` calls to `splitToTable(`, and both Split and SplitToTable are
    /// declared, so old and rewritten names both have members.
    /// </summary>
    TImpl SplitToTable(IFunctionSignature sig);
    TImpl Pow(IFunctionSignature sig);
    TImpl Str(IFunctionSignature sig);
    TImpl Round(IFunctionSignature sig);
    TImpl Empty(IFunctionSignature sig);
    TImpl First(IFunctionSignature sig);
    /// <summary>
    /// The upgrader maps firstOrEmpty, lastOrEmpty and isNull calls to FirstOrNull, LastOrNull and
    /// IsNullOrEmpty; the source names also keep members here.
    /// </summary>
    TImpl FirstOrNull(IFunctionSignature sig);
    TImpl LastOrNull(IFunctionSignature sig);
    TImpl FirstOrDefault(IFunctionSignature sig);
    TImpl Last(IFunctionSignature sig);
    TImpl FirstOrEmpty(IFunctionSignature sig);
    TImpl Rgb(IFunctionSignature sig);
    TImpl LastOrEmpty(IFunctionSignature sig);
    TImpl Any(IFunctionSignature sig);
    TImpl Skip(IFunctionSignature sig);
    TImpl Take(IFunctionSignature sig);
    TImpl Eval(IFunctionSignature sig);
    TImpl Flatten(IFunctionSignature sig);
    TImpl Join(IFunctionSignature sig);
    TImpl Sum(IFunctionSignature sig);
    TImpl Range(IFunctionSignature sig);
    TImpl EncodeText(IFunctionSignature sig);
    TImpl DecodeText(IFunctionSignature sig);
    TImpl Base64Encode(IFunctionSignature sig);
    TImpl Base64Decode(IFunctionSignature sig);
    TImpl LastOrDefault(IFunctionSignature sig);
    TImpl IsNullOrEmpty(IFunctionSignature sig);
    TImpl Hash(IFunctionSignature sig);
    TImpl Identity(IFunctionSignature sig);
    TImpl UnsafeCast(IFunctionSignature sig);
    TImpl Memoize(IFunctionSignature sig);
    TImpl Uncurry(IFunctionSignature sig);
    TImpl Sleep(IFunctionSignature sig);

}
