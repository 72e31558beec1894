/*
 * Contracts for callable script functions, storage streams and value inspection. A visitor gets
 * one method per value kind, so a caller can handle every kind of value without type tests;
 * sequences arrive either async or as lists, each with its element type.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public interface IFunctionImplementation {
	IFunctionSignature Signature { get; }
	ValueTask<Value> Call(IReadOnlyList<Value> arguments, IFunctionCallContext context, IFunctionSignature signature);
}

public interface IStorageReader {
	Task<Stream> Read(StorageEntryId id);
}

public interface IStorageWriter {
	Task<StorageWriteReceipt> Write(Action<Stream> writer);
}

public interface ITopDownValueVisitor<out T> {
	T VisitNull();
	T Visit(decimal numeric);
	T Visit(string text);
	T Visit(bool boolean);
	T Visit(DateTimeOffset dateTime);
	T Visit(byte[] bytes);
	T Visit(IStorageReader storageReader, Runtime.StorageEntryId entryId, int length);
	T Visit(IReadOnlyDictionary<string, Value> record);
	T Visit(IAsyncEnumerable<Value> sequence, Tau elementType);
	T Visit(IReadOnlyList<Value> sequence, Tau elementType);
	T Visit(IFunctionImplementation function);
}
