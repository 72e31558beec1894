/*
 * Lists the sequence operations a backend must build, ranging from concatenation, mapping and
 * filtering through folds, scans, grouping, sorting and de-duplication. Each method receives the
 * IFunctionSignature of that function and returns the backend's TImpl. Since TImpl is declared
 * out, an implementation of a derived result type can be used where its base type is asked for.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Seq;

public interface ISeqModuleImplementation<out TImpl> 
{
    
    TImpl Concat(IFunctionSignature signature);
    TImpl Append(IFunctionSignature signature);
    TImpl Prepend(IFunctionSignature signature);
    TImpl Contains(IFunctionSignature signature);
    TImpl ToLookup(IFunctionSignature signature);
    TImpl Map(IFunctionSignature signature);
    TImpl Collect(IFunctionSignature signature);
    TImpl Choose(IFunctionSignature signature);
    TImpl Filter(IFunctionSignature signature);
    TImpl Zip(IFunctionSignature signature);
    TImpl Fold(IFunctionSignature signature);
    TImpl Scan(IFunctionSignature signature);
    TImpl UpdateAt(IFunctionSignature signature);
    TImpl Reverse(IFunctionSignature signature);
    TImpl Exists(IFunctionSignature signature);
    TImpl ForAll(IFunctionSignature signature);
    TImpl GroupBy(IFunctionSignature signature);
    TImpl SortBy(IFunctionSignature signature);
    /// <summary>
    /// Sort, SortBy and SortByDescending are separate entries, so each needs its own implementation
    /// even if a backend shares logic among them.
    /// </summary>
    TImpl Sort(IFunctionSignature signature);
    TImpl SortByDescending(IFunctionSignature signature);
    TImpl Indexed(IFunctionSignature signature);
    TImpl TakeWhile(IFunctionSignature signature);
    TImpl SkipWhile(IFunctionSignature signature);
    TImpl DistinctBy(IFunctionSignature signature);
}
