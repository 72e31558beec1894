/*
 * Statically types arithmetic operators, identifiers, text and number literals, record literals,
 * sequence filters and concatenation, without evaluating anything. Each method interprets its
 * operand expressions through Interpret with an adjusted context and reports problems to the
 * shared _diagnostics collector. Operand results are merged with TypeResult.Combine or Include, so
 * what they carry still bubbles up even when an error was reported. The context's target type
 * steers inference: it specializes function identifiers, supplies record field expectations and
 * hints concat operands. Hints and suggestions are added only when FullDiagnostics is on.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing.Analysis;
using Engine.Scripting2.Typing.Tooling;

namespace Engine.Scripting2.Typing
{
	/// <summary>
	/// Pure typing interpreter — performs static type analysis without evaluating expressions.
	/// Each method handles branch typing, narrowing, suggestions, and hints,
	/// producing a <see cref="TypeResult"/> that flows through the interpretation bubbling up.
	/// </summary>
	internal partial class TypeCheckingInterpreter : IInterpreter<TypeResult, TypeCheckingContext>
	{
		public TypeResult Equal(TypeCheckingContext context, Located<ISynExpr> left, Located<ISynExpr> right)
		{
			return Equate(context, left, right, false);
		}

		public TypeResult Identifier(TypeCheckingContext context, Located<string> name)
		{
			// On a miss the error is recorded and an unknown-value result is still returned, so
			// checking of the enclosing expression continues.
			if (context.Environment.Get(name.Item).TryGetValue(out var symbol))
			{
				// Specialization happens only when both the expected type and the symbol are
				// functions; the target signature's argument types drive inference of the missing
				// type arguments.
				if (context.TargetType.TryGetValue(out var targetType) &&
					targetType.IsFunction(out var targetSignature) &&
					symbol.Type.IsFunction(out var functionSignature))
				{
					// complete missing type arguments by inference from target context
					symbol = Tau
						.Function(TypeInferrer.SpecializeByInference(functionSignature, [.. targetSignature.ArgumentTypes()], _universe))
						.ToSymbol(symbol.Origin);
				}

				return TypeResult.FromNamedValue(context.TargetType, symbol, name, context.Environment, _diagnostics, _diagnosticMode);
			}

			_diagnostics.AddError(name.Replace(TypeError.UnknownVariable(name.Item)));

			return TypeResult.FromUnknownValue(context.TargetType, name, context.Environment, _modules, _diagnostics);
		}

		public TypeResult Minus(TypeCheckingContext context, Located<ISynExpr> left, Located<ISynExpr> right)
		{
			return Subtract(context, left, right);
		}

		public TypeResult Mod(TypeCheckingContext context, Located<ISynExpr> left, Located<ISynExpr> right)
		{
			return CombineNumbers(context, left, right);
		}

		public TypeResult Number(TypeCheckingContext context, Located<decimal> value)
		{
			return TypeResult.Number;
		}

		public TypeResult Text(TypeCheckingContext context, string value)
		{
			// Empty text gets the shared EmptyText result rather than a literal refinement.
			if (value.Length == 0)
			{
				return EmptyText;
			}

			// Non-empty text is Text refined by its literal value, so "abc" keeps its exact value
			// in the type.
			return TypeResult.FromType(Tau.Refined(Tau.Text, Tau.TextLiteral(value)));
		}

		public TypeResult Or(TypeCheckingContext context, Located<ISynExpr> left, Located<ISynExpr> right)
		{
			return CombineBooleans(context, left, right, false);
		}

		public TypeResult Plus(TypeCheckingContext context, Located<ISynExpr> left, Located<ISynExpr> right)
		{
			// Operands are typed with no target type so the outer expected type does not leak into
			// them.
			var l = left.Item.Interpret(this, context.WithNoTargetType());
			var r = right.Item.Interpret(this, context.WithNoTargetType());

			var typeLeft = l.Type;
			var typeRight = r.Type;
			var result = Tau.UnknownPrimitive;

			var errors = new List<Located<TypeError>>();
			// The result type comes only from the left operand: number gives Number, date gives
			// DateTime, anything else, Any included, leaves UnknownPrimitive.
			if (typeLeft.IsNumber())
			{
				result = Tau.Number;
			}
			if (typeLeft.IsDate())
			{
				result = Tau.DateTime;
			}
			// For an acceptable left side the right must be a number, unknown primitive or Any, so
			// date + 3 is DateTime while date + date reports a mismatch on the right operand.
			bool canDoArithmatic =
				typeLeft.IsAny() ||
				typeLeft.IsUnknownPrimitive() ||
				typeLeft.IsDate() ||
				typeLeft.IsNumber();
			if (canDoArithmatic)
			{
				if (!typeRight.IsNumberOrUnknownPrimitive() && !typeRight.IsAny())
				{
					errors.Add(right.Replace(TypeError.TypeMismatch(Tau.Number, typeRight)));
				}
			}
			else
			{
				// A left operand of another kind, such as text, is reported once over the span of
				// both operands.
				errors.Add(Located.Union(left, right).Replace(TypeError.BinaryOperandTypeError("+", typeLeft, typeRight)));
			}

			_diagnostics.AddErrors(errors);
			return TypeResult.Combine(l, r, result);
		}

		private TypeResult Subtract(TypeCheckingContext context, Located<ISynExpr> left, Located<ISynExpr> right)
		{
			var l = left.Item.Interpret(this, context.WithNoTargetType());
			var r = right.Item.Interpret(this, context.WithNoTargetType());

			var typeLeft = l.Type;
			var typeRight = r.Type;
			var result = Tau.UnknownPrimitive;

			var errors = new List<Located<TypeError>>();
			// number - x gives Number and date - date gives Number; the next check turns date -
			// number into DateTime. Other combinations keep UnknownPrimitive.
			if (typeLeft.IsNumber() || (typeLeft.IsDate() && typeRight.IsDate()))
			{
				result = Tau.Number;
			}
			if (typeLeft.IsDate() && typeRight.IsNumber())
			{
				result = Tau.DateTime;
			}

			if (typeLeft.IsNumber())
			{
				if (!typeRight.IsNumberOrUnknownPrimitive() && !typeRight.IsAny())
				{
					errors.Add(right.Replace(TypeError.TypeMismatch(Tau.Number, typeRight)));
				}
			}
			else if (
				!typeLeft.IsDateOrUnknownPrimitive() &&
				!typeLeft.IsAny())
			{
				errors.Add(Located.Union(left, right).Replace(TypeError.BinaryOperandTypeError("-", typeLeft, typeRight)));
			}
			else
			{
				if (!typeRight.IsNumberOrUnknownPrimitive() &&
					!typeRight.IsAny() &&
					!typeRight.IsDate())
				{
					errors.Add(Located.Union(left, right).Replace(TypeError.BinaryOperandTypeError("-", typeLeft, typeRight)));
				}
			}

			_diagnostics.AddErrors(errors);
			return TypeResult.Combine(l, r, result);
		}

		public TypeResult RecordLiteral(TypeCheckingContext context, Maybe<Located<TypeApplication>> type, IReadOnlyList<Located<SynRecordField>> fields, Lazy<IReadOnlyDictionary<string, int>> positions)
		{
			var result = TypeResult.Any;

			// Field expectations default to the target record's shape, or to empty contents when
			// there is no record target.
			IComplexContents model = context.TargetType.Then(t => t.ToRecord()).Otherwise(EmptyComplexContents.Instance);

			if (type.TryGetValue(out var typeToCreate))
			{
				var typeResult = typeToCreate.Item.ToTypeResult(context.Environment, _universe, _modules, _diagnostics);
				// An explicit type name replaces the model only if it resolves to a record;
				// otherwise it is reported, but its result is still included.
				if (typeResult.IsRecord(out var boundRecord))
				{
					model = boundRecord;
				}
				else
				{
					_diagnostics.AddError(typeToCreate.Replace(TypeError.NotARecordType()));
				}

				result = result.Include(typeResult);
			}

			var fieldTypes = new Dictionary<string, Tau>();
			// Only the first occurrence of a label is typed and kept in fieldTypes; later
			// duplicates are just reported.
			foreach (var field in fields.Select(f => f.Item))
			{
				if (fieldTypes.ContainsKey(field.Label.Item))
				{
					_diagnostics.AddError(field.Label.Replace(TypeError.DuplicateField(field.Label.Item)));
				}
				else
				{
					// Each value is typed with the model's member type as target, so nested
					// literals and function identifiers can use it for inference.
					var recordFieldResult = ResolveSynRecordField(field, context.WithTargetType(model.Member(field.Label.Item)));

					result = result.Include(recordFieldResult);

					fieldTypes[field.Label.Item] = recordFieldResult.Type;
				}
			}

			if (FullDiagnostics)
			{
				// provide hints on the listed fields
				_diagnostics.AddHints(
					fields.Select(f => f.Item.Label.Replace(new TypeHint(f.Item.Label.Item, model.Member(f.Item.Label.Item).Otherwise(fieldTypes[f.Item.Label.Item]).ToSymbol(UnknownOrigin.Instance, model.MemberDocComment(f.Item.Label.Item).Otherwise("")))))
				);
			}

			// With an explicit type name the literal is checked for completeness and field types,
			// and the result is the model's record type rather than the inferred one.
			if (type.TryGetValue(out var nameToUse))
			{
				if (FullDiagnostics)
				{
					// provide suggestion for known record types
					_diagnostics.AddSuggestion(nameToUse.Replace(
						Suggestion.FromUniverse(_universe.Where(c => c.IsRecordType))
					));
				}

				var missing = model.Members.Where(m => !fieldTypes.ContainsKey(m.Key)).ToList();
				// A missing member is an error only if it is required, has no default and is not
				// nullable: with members a: number and optional b, a literal with just a passes,
				// while an empty literal reports a.
				_diagnostics.AddErrors(missing.Where(m => !model.IsOptional(m.Key))                 // a non optional missing field
												.Where(m => !model.MemberDefaultValue(m.Key).IsSome)   // no default value can be used if it's missing
												.Where(m => !model.Member(m.Key).SelectOrFalse(t => t.IsNullable(out _)))       // non nullable
												.Select(m => nameToUse.Replace(TypeError.MissingExpectedField(m.Key, m.Value))));

				if (FullDiagnostics && missing.Any())
				{
					// provide suggestion for missing fields
					var missingMembersEnv = new DictionaryEnvironment<AutoCompleteItem>(missing.ToDictionary(m => m.Key, m => AutoCompleteItem.Field(m.Key, m.Value)), false);
					_diagnostics.AddSuggestions(
						fields.Select(f => f.Item.Label).Select(l => l.Replace(new Suggestion(missingMembersEnv)))
					);
				}

				// Labels unknown to the model expect Any, so extra fields pass this check.
				_diagnostics.AddErrors(
					fields.Select(f => new { Name = f.Item.Label, Actual = fieldTypes[f.Item.Label.Item], Expected = model.Member(f.Item.Label.Item).Otherwise(Tau.Any) })
						  .Where(f => !f.Actual.Satisfies(f.Expected, true))
						  .Select(f => f.Name.Replace(TypeError.TypeMismatch(f.Expected, f.Actual)))
				);

				return result.WithType(Tau.Record(model));
			}

			// Without a type name the suggestions list the target's members not yet written, and
			// the result is built from the inferred field types.
			if (context.TargetType.IsSome)
			{
				if (FullDiagnostics)
				{
					IEnvironment<Tau> suggestionEnv = model.ToEnvironment(Maybe.None, false).Where((_, lbl) => !fieldTypes.ContainsKey(lbl));
					// provide suggestion for missing fields
					_diagnostics.AddSuggestions(
						fields.Select(f => f.Item.Label).Select(l => l.Replace(Suggestion.FromFieldEnvironment(suggestionEnv)))
					);
				}
			}

			return result.WithType(Tau.Record(fieldTypes, false));
		}

		private TypeResult ResolveSynRecordField(SynRecordField field, TypeCheckingContext context)
		{
			// Full syntax types the value expression with the field's target type.
			if (field.ValueExpression.TryGetValue(out var expression))
			{
				// full syntax
				return expression.Item.Interpret(this, context);
			}

			// shortcut syntax: match the variable with the field name
			if (context.Environment.Get(field.Label.Item).TryGetValue(out var matchingVariable))
			{
				_diagnostics.AddHint(field.Label.Location, field.Label.Item, matchingVariable);
				return TypeResult.FromType(matchingVariable.Type);
			}

			// An unknown shortcut variable yields Any so the surrounding literal still types.
			_diagnostics.AddError(field.Label.Replace(TypeError.UnknownVariable(field.Label.Item)));
			return TypeResult.Any;
		}

		public TypeResult Through(TypeCheckingContext context, Located<ISynExpr> left, Located<ISynExpr> right)
		{
			return CombineNumbers(context, left, right);
		}

		public TypeResult Times(TypeCheckingContext context, Located<ISynExpr> left, Located<ISynExpr> right)
		{
			return CombineNumbers(context, left, right);
		}

		public TypeResult Where(TypeCheckingContext context, Located<ISynExpr> source, Located<ISynExpr> filter, Maybe<string> alias)
		{
			return SequenceFiltering(context, source, filter, alias, true);
		}

		public TypeResult ExceptWhere(TypeCheckingContext context, Located<ISynExpr> source, Located<ISynExpr> filter, Maybe<string> alias)
		{
			return SequenceFiltering(context, source, filter, alias, false);
		}

		public TypeResult Except(TypeCheckingContext context, Located<ISynExpr> source, Located<ISynExpr> except)
		{
			var sourceResult = source.Item.Interpret(this, context.WithNoTargetType());
			// A non-sequence source is reported and its element type taken as Any so the except
			// operand is still checked.
			if (!sourceResult.Type.IsSequence(out var elementType))
			{
				_diagnostics.AddError(source.Replace(TypeError.TypeIsNotQueryable(sourceResult.Type)));
				elementType = Tau.Any;
			}

			// The except operand is typed against the element type and must satisfy it; the result
			// keeps the source's type.
			var exceptResult = except.Item.Interpret(this, context.WithTargetType(elementType));
			if (!exceptResult.Type.Satisfies(elementType, true))
			{
				_diagnostics.AddError(except.Replace(TypeError.TypeMismatch(elementType, exceptResult.Type)));
			}

			return sourceResult.Include(exceptResult);
		}

		private TypeResult SequenceFiltering(TypeCheckingContext context, Located<ISynExpr> source, Located<ISynExpr> filter, Maybe<string> alias, bool narrow)
		{
			// The filter's extra scope stays empty when the source is not a sequence, or for
			// non-record elements without an alias.
			IEnvironment<Symbol> queryScope = EmptyEnvironment<Symbol>.Instance;

			var sourceResult = source.Item.Interpret(this, context.WithNoTargetType());
			var origin = new BoundOrigin(source.Location);

			if (sourceResult.Type.IsSequence(out var elementType))
			{
				// if the source sequence includes records expand the members to identifiers inside the filter expression
				// if the source sequence includes something else, make the alias add an identifier instead
				if (elementType.IsRecord(out var complexContents))
				{
					// Record members become identifiers in the filter; the alias is passed along
					// too.
					queryScope = complexContents.ToEnvironment(alias, origin, true);
				}
				else
				{
					queryScope = alias.Select(name => (IEnvironment<Symbol>)new SingletonEnvironment<Symbol>(name, elementType.ToSymbol(origin)))
									  .Otherwise(queryScope);
				}
			}
			else
			{
				_diagnostics.AddError(source.Replace(TypeError.TypeIsNotQueryable(sourceResult.Type)));
			}

			// The filter sees the query scope on top of the outer environment, has no target type
			// and must be Boolean.
			var filterResult =
				filter.Select(f => f.Interpret(this, context.WithExtendedEnvironment(queryScope).WithNoTargetType()))
					  .RequireType(Tau.Boolean, _diagnostics);

			sourceResult = sourceResult.Include(filterResult.Item);

			// Only Where narrows; ExceptWhere skips this because the implication describes
			// elements that pass the filter.
			if (narrow && filterResult.Item.Implication.TryGetValue(out var impl))
			{
				// The element type is read again from the result after it has included the
				// filter's result.
				if (sourceResult.Type.IsSequence(out elementType))
				{
					var withImplication = impl.ConsequentWhenTrue(queryScope);

					if (elementType.IsRecord(out var contents) && !alias.IsSome)
					{
						// Without an alias each record member takes its narrowed type from the
						// implication when there is one, e.g. a filter that narrows x changes only
						// x's type.
						sourceResult = sourceResult.WithType(Tau.LazySequence(Tau.Record(contents.MapMemberType((label, type) => withImplication.Get(label).Select(t => t.Type).Otherwise(type)))));
					}
					else if (alias.TryGetValue(out var name))
					{
						var nameType = withImplication.Get(name);
						sourceResult = sourceResult.WithType(Tau.LazySequence(nameType.Select(t => t.Type).Otherwise(elementType)));
					}
				}
			}

			// Every filter result is made lazy, whether or not it was narrowed.
			return sourceResult.WithType(Tau.EnsureLazy(sourceResult.Type));
		}

		public TypeResult Concat(TypeCheckingContext context, IReadOnlyList<Located<ISynExpr>> operands)
		{
			// Operands fold left, so a ++ b ++ c is typed as (a ++ b) ++ c; only the first operand
			// gets the caller's context unchanged.
			var result = operands[0].Item.Interpret(this, context);

			for (int i = 1; i < operands.Count; i++)
			{
				Tau elementHint = result.Type.IsSequence(out var elementType) ? elementType : result.Type;
				// The accumulated element type, or the whole type for a non-sequence, guides the
				// next operand only when the caller gave no target type.
				var operandContext = context.WithTargetType(context.TargetType.OrElse(elementHint));

				var operandResult = operands[i].Item.Interpret(this, operandContext);
				result = CombineConcatPair(context, result, operands[i].Replace(operandResult));
			}

			return result;
		}

		private TypeResult CombineConcatPair(TypeCheckingContext context, TypeResult leftResult, Located<TypeResult> right)
		{
			var rightResult = right.Item;

			// left is sequence, right may be element or sequence
			if (leftResult.Type.IsSequence(out var elementType))
			{
				// right must follow element type
				if (SequenceElementTargetType(context).TryGetValue(out var elementTarget) &&
					elementType.Satisfies(elementTarget, true))
				{
					if (rightResult.Type.Satisfies(elementTarget, true) ||
						rightResult.Type.Satisfies(Tau.Sequence(elementTarget), true))
					{
						return TypeResult.Combine(leftResult, rightResult, Tau.LazySequence(elementTarget));
					}
				}

				// Otherwise the left element type is joined with the right's element type, or with
				// the right type itself; a failed join gives Unknown elements.
				var elementJoin = Tau.Join(elementType, rightResult.Type.ToSequence().Select(e => e).Otherwise(rightResult.Type)).Otherwise(Tau.Unknown);

				return TypeResult.Combine(leftResult, rightResult, Tau.LazySequence(elementJoin));
			}

			// record concatenation
			if (leftResult.Type.IsRecord(out _) && rightResult.Type.IsRecord(out _))
			{
				// Two records concatenate into a lazy sequence of their join.
				return TypeResult.Combine(leftResult, rightResult, Tau.LazySequence(Tau.Join(leftResult.Type, rightResult.Type).Otherwise(Tau.Unknown)));
			}

			// A record followed by a sequence of records joins the record with that element type.
			if (leftResult.Type.IsRecord(out _) && rightResult.Type.IsSequence(out var rightElement) && rightElement.IsRecord(out _))
			{
				return TypeResult.Combine(leftResult, rightResult, Tau.LazySequence(Tau.Join(leftResult.Type, rightElement).Otherwise(Tau.Unknown)));
			}

			// text concatenation
			return CombineTexts(context, right.Replace(leftResult), right);
		}
	}
}
