/*
 * Environment of loaded flow modules, kept in two indexes. The first maps an id to the loaded
 * version and is used by IsLoaded; the second maps a name to the id and module and is used by Get
 * and KnownNames. Put and Remove update both indexes, and Put drops a module's former name when
 * the module is stored under a new one.
 */
using System;
using System.Collections.Generic;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer
{
    public class ModuleContainer : IEnvironment<IModule<Symbol>>
    {
        private readonly Dictionary<Guid, Versioned<FlowModule>> _dict =
            new Dictionary<Guid, Versioned<FlowModule>>();

        private readonly Dictionary<string, (Guid GuidName, FlowModule Module)> _dictByName =
            new Dictionary<string, (Guid, FlowModule)>();

        public bool IsLoaded(Guid moduleId, Guid moduleVersion)
        {
            // True only when the id is present with exactly this version; a different stored
            // version counts as not loaded.
            return _dict.TryGetValue(moduleId, out var existing) &&
                   existing.Version == moduleVersion;
        }

        public void Put(Guid moduleId, Guid moduleVersion, string name, FlowModule mod)
        {
            _dict[moduleId] = new Versioned<FlowModule>(mod, moduleVersion);
            // Linear search for the name this id was stored under. For example, putting id X
            // again, formerly "A", as "B" removes "A" and adds "B".
            var maybeOld = _dictByName.FirstOrNone(p => p.Value.GuidName == moduleId);
            if (maybeOld.TryGetValue(out var old) && old.Key != name)
            {
                _dictByName.Remove(old.Key);
            }
            _dictByName[name] = (moduleId, mod);
        }

        public void Remove(Guid moduleId)
        {
            _dict.Remove(moduleId);
            var maybePair = _dictByName.FirstOrNone(p => p.Value.GuidName == moduleId);
            if (maybePair.TryGetValue(out var pair))
            {
                _dictByName.Remove(pair.Key);
            }
        }

        public Maybe<IModule<Symbol>> Get(string name) =>
            _dictByName.TryGetValue(name, out var mod)
                ? new Maybe<IModule<Symbol>>(mod.Module)
                : Maybe.None;

        public IEnumerable<string> KnownNames() => _dictByName.Keys;
    }
}
