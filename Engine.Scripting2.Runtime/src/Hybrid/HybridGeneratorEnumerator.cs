/*
 * Adapts a HybridExecution to IAsyncEnumerator. Each MoveNextAsync runs until the next Return,
 * whose value becomes Current. A Return without a value ends the sequence and resets Current to
 * Null.
 */
namespace Engine.Scripting2.Runtime.Hybrid;

internal class HybridGeneratorEnumerator : IAsyncEnumerator<Value> {
	private readonly HybridExecution _execution;
	private readonly IDisposable _disposalBag;

	public Value Current { get; private set; } = Value.Null;

	public HybridGeneratorEnumerator(HybridExecution execution, IDisposable disposalBag) {
		_execution = execution;
		_disposalBag = disposalBag;
	}

	public async ValueTask DisposeAsync() {
		await _execution.DisposeAsync();
		_disposalBag.Dispose();
	}

	public async ValueTask<bool> MoveNextAsync() {
		var next = await _execution.Run();

		if (next.TryGetValue(out var value)) {
			Current = value;
			return true;
		}

		Current = Value.Null;
		return false;
	}
}
