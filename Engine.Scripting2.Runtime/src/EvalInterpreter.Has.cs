using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Runtime;

internal sealed partial class EvalInterpreter
{
	/// <summary>
	/// "container has label": true when the container is a record holding a non-null value under
	/// the label; anything that is not a record has no labels.
	/// </summary>
	public async ValueTask<Value> Has(EvalContext context, Located<ISynExpr> container, Located<string> label)
	{
		var value = await container.Item.Interpret(this, context);
		return Value.CreateBoolean(value.ToRecord().SelectOrFalse(r => r.Member(label.Item).SelectOrFalse(v => !v.IsNull())));
	}
}
