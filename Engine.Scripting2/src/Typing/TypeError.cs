/*
 * Builds the diagnostics the type checker reports: each public static factory wraps a fixed or
 * interpolated message with a severity (error or warning) and a kind. TypeMismatch and
 * WrongArgumentType inspect the shapes of the expected and actual types in a fixed order and
 * return the first, most specific message that fits. They call FormatRecordDiffs to describe
 * record differences field by field, and FormatFunctionDiffs to describe parameter and return
 * differences. Instances compare and hash by message text alone, so equal text means equal errors
 * whatever their severity or kind.
 */
using Engine.Scripting2.Lib;

namespace Engine.Scripting2.Typing;

public sealed class TypeError : IEquatable<TypeError>
{
    /// <summary>
    /// Being private, this constructor is reached only through the static factories below, so every
    /// message, level and kind comes from this class. Kind defaults to Type, and ParseError is the
    /// only factory here that passes Parse.
    /// </summary>
    private TypeError(string message, ErrorLevel level, ErrorKind kind = ErrorKind.Type)
    {
        Message = message;
        Level = level;
        Kind = kind;
    }

    public string Message { get; }
    public ErrorLevel Level { get; }
    public ErrorKind Kind { get; }

    /// <summary>
    /// The caller's message is used unchanged, tagged with ErrorKind.Parse instead of Type.
    /// </summary>
    public static TypeError ParseError(string message) =>
        new(message, ErrorLevel.Error, ErrorKind.Parse);

    /// <summary>
    /// The caller supplies the phrase after "Expected" and the period is appended, e.g.
    /// Expected("an identifier") gives "Expected an identifier.".
    /// </summary>
    public static TypeError Expected(string what) =>
        new("Expected " + what + ".", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError ExpectedAMemberReference() =>
        new("Expected a reference to a member of the query source.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError ExpressionNotTranslatable() =>
        new("Parts of this expression are not compatible with the query source.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError AmbiguousJoinCondition() =>
        new("The join condition has ambiguous identifiers; use an alias to resolve.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError WildcardInJointSelection() => new("The wildcard (*) is not supported when joining two sequences. Specify the columns explicitly instead.", ErrorLevel.Error, ErrorKind.Type);
    public static TypeError WildcardInGroupedSelection() => new("The wildcard (*) is not supported when grouping a sequence. Specify the columns explicitly instead.", ErrorLevel.Error, ErrorKind.Type);
    public static TypeError AmbiguousReference() => new("The identifier is ambiguous; use an alias to resolve.", ErrorLevel.Error, ErrorKind.Type);
    public static TypeError ContinueOnlyAllowedInLoops() => new("The continue statement is only allowed in the body of loops.", ErrorLevel.Error, ErrorKind.Type);
    public static TypeError NumericValueOverflow() => new("The value is too large or too small to be represented by the number type.", ErrorLevel.Error, ErrorKind.Type);
    /// <summary>
    /// Both null-knowledge diagnostics are warnings, not errors.
    /// </summary>
    public static TypeError ValueWillNotBeNull(Tau type) => new("The value is known to be non-null here.", ErrorLevel.Warning, ErrorKind.Type);
    public static TypeError ValueWillDefinitelyBeNull() => new("The value is known to be null here.", ErrorLevel.Warning, ErrorKind.Type);

    /// <summary>
    /// The name is interpolated twice: once as the sequence and once as the place where eval() is
    /// suggested.
    /// </summary>
    public static TypeError LazySequenceConsumedTwice(string name) => new($"The sequence '{name}' may be consumed more than once. Consider calling eval() where {name} is assigned.", ErrorLevel.Warning, ErrorKind.Type);

    public static TypeError BreakOnlyAllowedInLoops() =>
        new("The break statement is only allowed in the body of loops.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError IdentifierAlreadyDeclared(string name) =>
        new("The identifier '" + name + "' is already declared.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError VariableIsReadOnly(string name) =>
        new("The variable '" + name + "' is read-only in this scope.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError TypeAlreadyDeclared(string name) =>
        new("The type '" + name + "' is already declared.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError MissingExpectedField(string name, Tau type) =>
        new("Expected field '" + name + "' of type " + type.Name, ErrorLevel.Error, ErrorKind.Type);

    public static TypeError TypeIsNotQueryable(Tau type) =>
        new("The type '" + type.Name + "' cannot be used with query operators.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError NotAllPathsReturnAValue() =>
        new("Not all paths return a value.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError GenericFunctionMustBeSpecialized() =>
        new("The function is generic and the argument types cannot be inferred from usage.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError CannotGetDefaultOfTypeVariable() =>
        new("The default keyword cannot be used with type variables.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError FunctionIsNotGeneric() =>
        new("The function is not generic and cannot accept type arguments.", ErrorLevel.Error, ErrorKind.Type);

    public static TypeError GeneratorReturnTypeMustBeSequence() =>
        new("A function which yields must have a sequence return type.", ErrorLevel.Error, ErrorKind.Type);

    /// <summary>
    /// Each side shows the name of the type that IsRefined returns when that call succeeds,
    /// otherwise its own name, so a refined operand is reported by its underlying type. Reported as
    /// a warning.
    /// </summary>
    public static TypeError InvalidComparison(Tau left, Tau right)
    {
        return new(
            $"Possibly unintended comparison of non-overlapping types '{(left.IsRefined(out _, out var le) ? le.Name : left.Name)}' and '{(right.IsRefined(out _, out var re) ? re.Name : right.Name)}'.",
            ErrorLevel.Warning,
            ErrorKind.Type);
    }

    public static TypeError ComparingIdentifierWithItself(string identifier) => new(
        "The identifier '" + identifier + "' is being compared with itself; did you mean to compare with a different value?",
        ErrorLevel.Warning,
        ErrorKind.Type);

    /// <summary>
    /// The checks run in a fixed order and the first match wins, so moving a block changes which
    /// message a given pair of types produces; the generic expected/actual text is the last resort.
    /// </summary>
    public static TypeError TypeMismatch(Tau expected, Tau actual)
    {
        // For two records the field-level diff is used; if that diff text is empty,
        // RecordTypeMismatch falls back to the generic message naming both record types.
        if (expected.IsRecord(out var expectedRecord) && actual.IsRecord(out var actualRecord))
        {
            return RecordTypeMismatch(expectedRecord, actualRecord);
        }

        // Nullable? This does not satisfy expected non-nullable
        if (actual.IsNullable(out var actualInner) && actualInner.Satisfies(expected))
        {
            return UnexpectedNullable(actualInner);
        }

        // Sequence of records with difference?
        if (expected.IsSequence(out var eInner) && actual.IsSequence(out var aInner) && eInner.IsRecord(out var eRec) && aInner.IsRecord(out var aRec))
        {
            return RecordTypeMismatch(eRec, aRec);
        }

        // Both sides are sequences, but the actual element type does not satisfy the expected
        // element type, so both element names are reported.
        if (expected.IsSequence(out var seInner) && actual.IsSequence(out var saInner) && !saInner.Satisfies(seInner))
        {
            // Sequence with different element type
            return new TypeError($"Expected element type '{seInner.Name}', but the elements have type '{saInner.Name}'.", ErrorLevel.Error, ErrorKind.Type);
        }

        // Nullable record with differences?
        if (actual.IsNullable(out var nullableInner) && nullableInner.IsRecord(out var actRec) && expected.IsRecord(out var expRec))
        {
            // The severity from FormatRecordDiffs is discarded here: this case is always an Error,
            // even when every listed difference concerns only nullability.
            var (diff, _) = FormatRecordDiffs(expRec, actRec);
            return new TypeError($"{diff}; also, the value is nullable but expected non-nullable.", ErrorLevel.Error, ErrorKind.Type);
        }

        // Actual is a sequence whose element satisfies the non-sequence expected type, so a single
        // value was wanted where a sequence was given.
        if (actual.IsSequence(out var actInner) && !expected.IsSequence() && actInner.Satisfies(expected))
        {
            return new TypeError($"Expected a single '{expected.Name}', but got a sequence '{actual.Name}'.", ErrorLevel.Error, ErrorKind.Type);
        }

        // The mirror case: a single value that satisfies the element type of the expected
        // sequence.
        if (expected.IsSequence(out var expInner) && !actual.IsSequence() && actual.Satisfies(expInner))
        {
            return new TypeError($"Expected a sequence '{expected.Name}', but got a single '{actual.Name}'.", ErrorLevel.Error, ErrorKind.Type);
        }

        if (expected.IsFunction(out var expFunc) && actual.IsFunction(out var actFunc))
        {
            // fDiff is null when arity, parameters and return type all line up; control then falls
            // through to the generic message.
            var fDiff = FormatFunctionDiffs(expFunc, actFunc);
            if (fDiff != null)
            {
                return new TypeError(fDiff, ErrorLevel.Error, ErrorKind.Type);
            }
        }

        // Fallback for every pairing not matched above.
        return new TypeError($"Expected a '{expected.Name}', but the term has type '{actual.Name}'.", ErrorLevel.Error, ErrorKind.Type);
    }

    /// <summary>
    /// Names the inner, non-nullable type it is given. Warning level, unlike most mismatch
    /// messages.
    /// </summary>
    private static TypeError UnexpectedNullable(Tau tau) => new(
        "The value is nullable but expected a non-nullable '" + tau.Name + "'.",
        ErrorLevel.Warning,
        ErrorKind.Type);

    /// <summary>
    /// Renders the differences between two record types as one "; "-joined phrase and reports
    /// whether they warrant a Warning or an Error. limit caps how many differences are rendered.
    /// </summary>
    private static (string Diff, ErrorLevel Level) FormatRecordDiffs(IComplexContents expected, IComplexContents actual, int limit = 5)
    {
        // Differences are found on the actual record against the expected one. raw keeps the full
        // list so that the count beyond limit can still be reported.
        var raw = Tau.Record(actual).FindDifferences(expected: Tau.Record(expected)).ToList();
        // Warning only when every difference is a nullability one; a single other difference makes
        // it an Error. For an empty list All returns true, giving Warning, but the returned text
        // is then empty as well.
        var level = raw.All(d => d.IsNullabilityDifference())
            ? ErrorLevel.Warning
            : ErrorLevel.Error;
        // Only the first limit differences (5 by default) are rendered, and the three grouping
        // passes below work on this truncated list.
        var diffs = raw.Take(limit).ToList();

        var parts = new List<string>();

        // Differences without a path concern the record type as a whole rather than a named field.
        foreach (var d in diffs.Where(d => d.Path.IsNone))
        {
            if (d.ActualType.TryGetValue(out var actType))
            {
                parts.Add($"expected type {d.ExpectedType.Name} but has type {actType.Name}");
            }
            else
            {
                parts.Add($"expected type {d.ExpectedType.Name}");
            }
        }

        // Missing fields are grouped by expected type name so that several collapse into one
        // phrase, e.g. missing 'x' and 'y' both of type T give "fields 'x', 'y' of type T are
        // missing".
        foreach (var g in diffs.Where(d => d.Path.IsSome && d.ActualType.IsNone).GroupBy(d => d.ExpectedType.Name))
        {
            // The filter guarantees Path is Some, so the empty fallback is not reached; each label
            // is wrapped in single quotes.
            var names = g.Select(d => d.Path.Select(p => $"'{p}'").Otherwise("")).ToList();
            if (names.Count == 1)
            {
                parts.Add($"field {names[0]} of type {g.Key} is missing");
            }
            else
            {
                parts.Add($"fields {string.Join(", ", names)} of type {g.Key} are missing");
            }
        }

        // Fields that are present but have the wrong type are grouped by the (actual, expected)
        // name pair, so fields with the same mismatch are listed together.
        foreach (var g in diffs
            .Where(d => d.Path.IsSome && d.ActualType.IsSome)
            .GroupBy(d => (Actual: d.ActualType.Select(a => a.Name).Otherwise(""), Expected: d.ExpectedType.Name)))
        {
            var names = g.Select(d => d.Path.Select(p => $"'{p}'").Otherwise("")).ToList();
            if (names.Count == 1)
            {
                parts.Add($"field {names[0]} has type {g.Key.Actual} but expected {g.Key.Expected}");
            }
            else
            {
                parts.Add($"fields {string.Join(", ", names)} have type {g.Key.Actual} but expected {g.Key.Expected}");
            }
        }

        // Parts come out in category order (whole record, missing fields, mistyped fields), not in
        // the order FindDifferences returned them.
        var result = string.Join("; ", parts);

        // The suffix counts from raw, not from the rendered list. Example: 8 differences with
        // limit 5 render five and append " (+3 more)".
        if (raw.Count > limit)
        {
            result += $" (+{raw.Count - limit} more)";
        }

        return (result, level);
    }

    /// <summary>
    /// Keeps the level from FormatRecordDiffs, so nullability-only differences become a warning. An
    /// empty diff falls back to a generic Error naming both record types.
    /// </summary>
    private static TypeError RecordTypeMismatch(IComplexContents expected, IComplexContents actual)
    {
        var (diff, level) = FormatRecordDiffs(expected, actual);
        if (string.IsNullOrEmpty(diff))
        {
            return new TypeError($"Expected a '{Tau.Record(expected).Name}', but the term has type '{Tau.Record(actual).Name}'.", ErrorLevel.Error, ErrorKind.Type);
        }

        return new(diff + ".", level, ErrorKind.Type);
    }

    /// <summary>
    /// Describes how two function signatures differ, or returns null when no difference is found,
    /// letting callers move on to their generic message.
    /// </summary>
    private static string? FormatFunctionDiffs(IFunctionSignature expected, IFunctionSignature actual)
    {
        // A count mismatch is reported on its own because the loop below pairs parameters by
        // index. Example: e = 1, a = 2 gives "Expected a function with 1 parameter, but got one
        // with 2.".
        if (expected.Args.Count != actual.Args.Count)
        {
            var e = expected.Args.Count;
            var a = actual.Args.Count;
            return $"Expected a function with {e} parameter{(e == 1 ? "" : "s")}, but got one with {a}.";
        }

        var parts = new List<string>();
        for (var i = 0; i < expected.Args.Count; i++)
        {
            var expParam = expected.Args[i].Type;
            var actParam = actual.Args[i].Type;
            // The parameter check runs in the opposite direction to the return check below: the
            // expected parameter type must satisfy the actual one, while the actual return type
            // must satisfy the expected one.
            if (!expParam.Satisfies(actParam))
            {
                // The label falls back from the expected parameter's name to the actual one's,
                // then to the 1-based position; e.g. a third parameter with no name on either side
                // is shown as '3'.
                var paramName = expected.Args[i].Name.Otherwise(actual.Args[i].Name.Otherwise($"{i + 1}"));
                parts.Add($"parameter '{paramName}': expected '{expParam.Name}' but got '{actParam.Name}'");
            }
        }

        if (!actual.ReturnType.Satisfies(expected.ReturnType))
        {
            parts.Add($"return type: expected '{expected.ReturnType.Name}' but got '{actual.ReturnType.Name}'");
        }

        // A non-empty result ends with a period, which is why callers do not append one.
        return parts.Count == 0 ? null : string.Join("; ", parts) + ".";
    }

    public static TypeError NonIterableType(Tau actual) => new(
        "The term has type " + actual.Name + " and cannot be used with for loops or queries.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// Interpolates the Tau itself rather than its Name, so the text is whatever Tau's ToString
    /// produces.
    /// </summary>
    public static TypeError NonSimpleType(Tau actual) => new(
        $"Expected a primitive type but the actual type is {actual}",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError FieldWithMissingAlias() => new(
        "The expression contains no implicit field name. Specify one with the 'as' keyword.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError BinaryOperandTypeError(string op, Tau actualLeftType, Tau actualRightType) => new(
        $"The operator {op} cannot be used with types {actualLeftType.Name} and {actualRightType.Name}.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError NotASequenceOfRecords(Tau actual) => new(
        "Expected a sequence of records, but the type is " + actual.Name,
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// Uses the same shape checks as TypeMismatch, with an "Argument '…'" prefix, but differs in
    /// three ways. An empty record diff falls through to the later checks instead of returning.
    /// There is no nullable-record case. The nullable check comes after the sequence-element
    /// checks.
    /// </summary>
    public static TypeError WrongArgumentType(string argumentName, Tau expected, Tau actual)
    {
        if (expected.IsRecord(out var expectedRec) && actual.IsRecord(out var actualRec))
        {
            var (diff, level) = FormatRecordDiffs(expectedRec, actualRec);
            if (!string.IsNullOrEmpty(diff))
            {
                return new($"Argument '{argumentName}': {diff}.", level, ErrorKind.Type);
            }
        }

        // Sequences of records get a field diff, with the diff's own severity, before the plainer
        // element-type comparison below.
        if (expected.IsSequence(out var expInner) && actual.IsSequence(out var actInner)
            && expInner.IsRecord(out var expRec) && actInner.IsRecord(out var actRec))
        {
            var (diff, level) = FormatRecordDiffs(expRec, actRec);
            if (!string.IsNullOrEmpty(diff))
            {
                return new($"Argument '{argumentName}': {diff}.", level, ErrorKind.Type);
            }
        }

        if (expected.IsSequence(out var seInner) && actual.IsSequence(out var saInner) && !saInner.Satisfies(seInner))
        {
            return new TypeError($"Argument '{argumentName}': expected element type '{seInner.Name}', but the elements have type '{saInner.Name}'.", ErrorLevel.Error, ErrorKind.Type);
        }

        // A warning, matching the UnexpectedNullable case in TypeMismatch.
        if (actual.IsNullable(out var nullableInner) && nullableInner.Satisfies(expected))
        {
            return new TypeError(
            $"Argument '{argumentName}' is nullable but expected a non-nullable value.",
            ErrorLevel.Warning,
            ErrorKind.Type);
        }

        if (actual.IsSequence(out var actInner2) && !expected.IsSequence() && actInner2.Satisfies(expected))
        {
            return new TypeError($"Argument '{argumentName}': expected a single '{expected.Name}', but got a sequence '{actual.Name}'.", ErrorLevel.Error, ErrorKind.Type);
        }

        if (expected.IsSequence(out var expInner2) && !actual.IsSequence() && actual.Satisfies(expInner2))
        {
            return new TypeError($"Argument '{argumentName}': expected a sequence '{expected.Name}', but got a single '{actual.Name}'.", ErrorLevel.Error, ErrorKind.Type);
        }

        // As in TypeMismatch, a null function diff lets control reach the generic argument
        // message.
        if (expected.IsFunction(out var expFunc) && actual.IsFunction(out var actFunc))
        {
            var fDiff = FormatFunctionDiffs(expFunc, actFunc);
            if (fDiff != null)
            {
                return new TypeError($"Argument '{argumentName}': " + fDiff, ErrorLevel.Error, ErrorKind.Type);
            }
        }

        // Fallback when no more specific shape matched.
        return new($"Argument '{argumentName}' was expected to have type {expected.Name}, but the expression has type {actual.Name}.",
            ErrorLevel.Error,
            ErrorKind.Type);
    }

    public static TypeError WrongArgumentCount(string signature) => new(
        "Incorrect number of arguments for function " + signature + ".",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError NotAFunction(Tau actual) => new(
        "Expected a function expression (actual type is " + actual.Name + ").",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// A warning, whereas unknown variables and unknown functions are errors.
    /// </summary>
    public static TypeError UnknownMember(string name) => new(
        "The type does not contain a field labelled '" + name + "' and no matching self function was found.",
        ErrorLevel.Warning,
        ErrorKind.Type);

    public static TypeError UnknownVariable(string name) => new(
        "The variable '" + name + "' does not exist or cannot be used in this context.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// When moduleLookup is set, asks Globals.Instance for a module that may provide the name and,
    /// if one is returned, suggests importing it. When it is not set, or no module comes back, the
    /// plain message is used.
    /// </summary>
    public static TypeError UnknownSelfFunction(string name, bool moduleLookup)
    {
        if (moduleLookup)
        {
            var possibleModule = Globals.Instance.GetSuggestedModule(name);
            if (possibleModule.TryGetValue(out var module))
            {
                return new($"The function '{name}' does not exist or cannot be used in this context. Did you forget to import the {module} module?",
                    ErrorLevel.Error,
                    ErrorKind.Type);
            }
        }
        return new("The function '" + name + "' does not exist or cannot be used in this context.",
            ErrorLevel.Error,
            ErrorKind.Type);
    }

    public static TypeError NotASelfFunction(string name) => new(
        "The function '" + name + "' is not a self function.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError UnknownType(string name) => new(
        "The type '" + name + "' does not exist.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError CannotDeclareTypesHere() => new(
        "Types cannot be declared inside loops or conditional blocks.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError WrongTypeConstructorArity(string typeName, int expectedArity) => new(
        $"The type '{typeName}' requires {expectedArity} type arguments.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError TypeSelfReferenceMustBeNullable() => new(
        "Self-referencing members must be marked as nullable and have no default value.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError CyclicType() => new(
        "The type involves an immediate cyclic reference.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// The count and the listed names come from the same collection, e.g. ["T", "U"] gives
    /// "requires 2 type arguments (T, U)".
    /// </summary>
    public static TypeError WrongGenericFunctionArity(IReadOnlyCollection<string> expected) => new(
        $"The function requires {expected.Count} type arguments ({string.Join(", ", expected)}).",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError DuplicateField(string label) => new(
        "The field label '" + label + "' occurs more than once.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError DuplicateTypeArguments() => new(
        "The declaration contains duplicate type arguments.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError DuplicateParameter(string name) => new(
        "The parameter '" + name + "' occurs more than once.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError NotARecord() => new(
        "The value is not a record.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// A warning: a second nullability annotation is reported, not rejected.
    /// </summary>
    public static TypeError MultipleNullabilityAnnotations() => new(
        "The type is already nullable.",
        ErrorLevel.Warning,
        ErrorKind.Type);

    public static TypeError NotARecordType() => new(
        "The type is not a record type.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError IncompatibleCaseResults() => new(
        "The case expressions return incompatible types.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError WithOperatorRequiresRecordOrSequenceOfRecords() => new(
        "The with-operator can only be used with records or sequences of records.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// Together with the next three factories, this covers the clause rules of with-expressions;
    /// the two ordering and redundancy cases about 'otherwise' are warnings.
    /// </summary>
    public static TypeError MissingConditionOnWithUpdate() => new(
        "If any clause of a with-expression has a condition, all clauses must have conditions.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError MoreThanOneOtherwiseClause() => new(
        "There may be at most one 'otherwise' clause.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError OtherwiseClauseCanOnlyBeUsedWithConditions() => new(
        "An 'otherwise' clause is only needed in conjunction with 'when' clauses.",
        ErrorLevel.Warning,
        ErrorKind.Type);

    public static TypeError OtherwiseClauseMustComeLast() => new(
        "An 'otherwise' must be the last clause in a with-expression.",
        ErrorLevel.Warning,
        ErrorKind.Type);

    /// <summary>
    /// Both type-narrowing results, always false and always true, are warnings.
    /// </summary>
    public static TypeError ImpossibleTypeNarrowing() => new(
        "The type narrowing expression will always be false.",
        ErrorLevel.Warning,
        ErrorKind.Type);

    public static TypeError TruisticTypeNarrowing() => new(
        "The type narrowing expression will always be true.",
        ErrorLevel.Warning,
        ErrorKind.Type);

    public static TypeError ModuleNotFound(string name) => new(
        $"The module '{name}' is not declared.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// Reported as an Error, not as a warning.
    /// </summary>
    public static TypeError DeprecatedFunction(string functionName)
    {
        return new TypeError(
            $"The function {functionName} is deprecated.",
            ErrorLevel.Error,
            ErrorKind.Type);
    }
    /// <summary>
    /// Defers to the typed overload, so only Message is compared: errors with the same text but a
    /// different Level or Kind count as equal and collapse into one entry in hash-based sets.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return obj is TypeError other && Equals(other);
    }

    /// <summary>
    /// A null other makes the left side null, which differs from a non-null Message and gives
    /// false.
    /// </summary>
    public bool Equals(TypeError? other)
    {
        return other?.Message == Message;
    }

    public override int GetHashCode()
    {
        // Hashes the message alone, which keeps it consistent with Equals.
        return Message.GetHashCode();
    }

    public override string ToString()
    {
        // Severity and kind are not shown; only the text is returned.
        return Message;
    }

    public static TypeError DeprecatedJoin() => new(
        "The join keyword is not supported outside of a selection statement",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError ImperativeStatementInModule() => new(
        "Modules can only contain functions and type definitions.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// A warning, unlike the module-content error just above it.
    /// </summary>
    public static TypeError AssertionInExecutableCode() => new(
        "Assertions can only be checked when placed directly in a module.",
        ErrorLevel.Warning,
        ErrorKind.Type);

    /// <summary>
    /// The caller's message is passed through verbatim as an Error.
    /// </summary>
    public static TypeError TypeAssertionFailed(string message) => new(
        message,
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError ModuleAlreadyDeclared(string item) => new(
        $"The module '{item}' is already declared.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// count is stated as given in the text.
    /// </summary>
    public static TypeError CompositionRhsHasWrongArgumentCount(int count) => new(
        $"Cannot compose with a function that requires {count} arguments.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError MixingReturnAndYield() => new(
        "Functions can either yield or return, but not both.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError YieldFromNonSequence() => new(
        "The operand of a 'yield from' statement must be a sequence.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError VariadicLambdaArgument() => new(
        "Lambda functions cannot be variadic.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError VariadicArgumentMustComeLast() => new(
        "A variadic function argument must come last in the argument list.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError VariadicArgumentMustBeSequence() => new(
        "A variadic function argument must be a sequence of a non-sequence type.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError OptionalArgumentsMustComeLast() => new(
        "Optional arguments must be placed last in the argument list.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError PartialCallWithOptionalArgument() => new(
        "Optional arguments cannot be left blank in a partial call.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// A warning that points to the 'has' operator as the way to check for the member first.
    /// </summary>
    public static TypeError AccessOptionalMember(string memberName) => new(
        $"The member '{memberName}' is optional and may not exist. Use the 'has' operator to check for its presence.",
        ErrorLevel.Warning,
        ErrorKind.Type);

    public static TypeError FileSystemModuleNotAllowed() => new(
        "The FileSystem module is only allowed in the context of a File System connector.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError ModuleNotSupportedWithConnector(string name) => new(
        $"The {name} module is not supported when a connector is selected.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// Both the module name and the required connector type are supplied by the caller.
    /// </summary>
    public static TypeError ModuleNotSupportedWithConnectorType(string moduleName, string requiredConnectorType) => new(
        $"The {moduleName} module is only supported when a {requiredConnectorType} connector is selected.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError TypeVariableAlreadyExists(string name) => new(
        $"The type variable '{name}' is already declared in this scope.",
        ErrorLevel.Error,
        ErrorKind.Type);

    public static TypeError UnsupportedAggregationFunction(string name) => new(
        $"The aggregation function '{name}' is not supported by this query provider.",
        ErrorLevel.Error,
        ErrorKind.Type);

    /// <summary>
    /// negated chooses the operator quoted in the text: true gives `is not`, false gives `is`.
    /// Reported as a warning.
    /// </summary>
    public static TypeError PossibleNullNumberComparison(bool negated) => new(
        "Consider using the `" + (negated ? "is not" : "is") + "` operator when comparing nullable numbers for null, as type coercion may lead to unexpected results.",
        ErrorLevel.Warning,
        ErrorKind.Type);
}
