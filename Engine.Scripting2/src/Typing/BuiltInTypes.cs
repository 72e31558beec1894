/*
 * Read-only environment of the built-in type constructors, keyed by name: nullary primitive types,
 * the Optional and Required modifiers, Record, and the generic Queryable. A single shared instance
 * is built once, so the set of names is fixed after construction.
 */
#nullable disable
using System.Collections.Frozen;

namespace Engine.Scripting2.Typing;

#pragma warning disable IDE0090

// A static environment containing all the built-in type constructors.
public class BuiltInTypes : IEnvironment<TypeConstructor>
{
	private readonly IReadOnlyDictionary<string, TypeConstructor> _types;
	
	private BuiltInTypes()
	{
		// Both Queryable type variables are created in this one scope, which is also handed to the
		// constructor together with the parameter names in the order TTranslator, TRow.
		var generalizationScope = TypeVariableScope.New();
		Dictionary<string, TypeConstructor> types = new ()
		{
			{ "any", new NullaryTypeConstructor(Tau.Any) },
			{ "null", new NullaryTypeConstructor(Tau.Null) },
			{ "unknown", new NullaryTypeConstructor(Tau.Unknown) },
			{ "primitive", new NullaryTypeConstructor(Tau.UnknownPrimitive) },
			{ "text", new NullaryTypeConstructor(Tau.Text) },
			{ "number", new NullaryTypeConstructor(Tau.Number) },
			{ "nothing", new NullaryTypeConstructor(Tau.Nothing) },
			{ "boolean", new NullaryTypeConstructor(Tau.Boolean) },
			{ "datetime", new NullaryTypeConstructor(Tau.DateTime) },
			{ "binary", new NullaryTypeConstructor(Tau.Binary) },

			{ "Optional", new OptionalityTypeConstructor(true) },
			{ "Required", new OptionalityTypeConstructor(false) },

			{ "Record", new FixedRecordTypeConstructor() },

			{
				"Queryable",
				new NAryTypeConstructor(
					Tau.Queryable(Tau.TypeVariable("TTranslator", generalizationScope), Tau.TypeVariable("TRow", generalizationScope)),
					generalizationScope,
					["TTranslator", "TRow"])
			},
		};
		
		// With no comparer given, string keys compare ordinally, so lookups are case-sensitive:
		// "Record" resolves, but "record" does not.
		_types = types.ToFrozenDictionary();
	}
	
	public Maybe<TypeConstructor> Get(string name) => _types.GetOrNone(name);

	public IEnumerable<string> KnownNames() => _types.Keys;

	public static IEnvironment<TypeConstructor> Instance { get; } = new BuiltInTypes();
}
