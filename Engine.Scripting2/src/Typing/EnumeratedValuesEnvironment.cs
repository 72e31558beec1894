/*
 * Auto-completion lookup over the enumerated values of a type, where each known value becomes a
 * verbatim Replace item carrying that type.
 */
namespace Engine.Scripting2.Typing;
using System;
using System.Collections.Generic;
using System.Linq;
using Tooling;

internal class EnumeratedValuesEnvironment
    : IEnvironment<AutoCompleteItem> {
    private readonly Tau _type;
    private readonly HashSet<string> _names;

    public EnumeratedValuesEnvironment(Tau type) {
        _type = type;
        // Values are gathered once, from every type the traversal yields, and duplicates collapse
        // in the set.
        _names = new HashSet<string>(
            _type.Traverse().SelectOrEmpty(t => t.EnumerateValues()));
    }

    public Maybe<AutoCompleteItem> Get(string name) {
        // Names outside the collected values give None rather than an item.
        if (!_names.Contains(name)) {
            return Maybe.None;
        }

        return AutoCompleteItem.Verbatim(
            name: name,
            type: _type,
            isMemberAccess: false,
            action: AutoCompleteAction.Replace
        ).ToSome();
    }

    public IEnumerable<string> KnownNames() {
        return _names;
    }
}
