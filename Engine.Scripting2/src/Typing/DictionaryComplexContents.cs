/*
 * Record contents backed by a fixed name-to-type dictionary, where a supplied predicate decides
 * optionality. Default values, doc comments and the member upper bound are always None.
 */
namespace Engine.Scripting2.Typing;
using System;
using System.Collections.Generic;
using Engine.Scripting2.Syntax;


public class DictionaryComplexContents : IComplexContents {
    private readonly IReadOnlyDictionary<string, Tau> _contents;
    private readonly Func<string, bool> _isOptional;

    public DictionaryComplexContents(
        IReadOnlyDictionary<string, Tau> contents,
        bool isOpen = false,
        Func<string, bool>? isOptional = null) {
        _contents = contents;
        // Without a predicate, every member counts as required.
        _isOptional = isOptional ?? NothingIsOptional;
        IsOpen = isOpen;
    }

    public Maybe<Tau> MemberUpperBound => Maybe.None;

    private static bool NothingIsOptional(string _) => false;

    public bool IsOptional(string name) {
        return _isOptional(name);
    }

    public IEnumerable<KeyValuePair<string, Tau>> Members => _contents;

    public bool IsOpen { get; }

    public Maybe<Tau> Member(string name) {
        // A name missing from the dictionary gives None, even when IsOpen is true.
        return _contents.GetOrNone(name);
    }

    public Maybe<ISynExpr> MemberDefaultValue(string name) {
        return Maybe.None;
    }

    public Maybe<string> MemberDocComment(string name) {
        return Maybe.None;
    }
}
