/*
 * Holds the modules, suitcases and phrasebook that compilation needs; each is supplied separately
 * and read back later. The lists are stored as immutable snapshots that start out empty, and the
 * phrasebook is exposed as a single "Phrase" dictionary module.
 */
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Engine.Model;
using System.Collections.Generic;
using System.Collections.Immutable;


using Engine.Scripting2.I18N;
using ElbeRix.Flow.Designer.Translations;
using Engine.Scripting2.I18N.Support;

namespace ElbeRix.Flow.Designer.Compilation
{
    internal class WorkflowItemsProvider
    {
        private ImmutableList<ModuleItem> _moduleItems = ImmutableList<ModuleItem>.Empty;
        private ImmutableList<SuitcaseItem> _suitcaseItems = ImmutableList<SuitcaseItem>.Empty;
        private Phrasebook _phrasebook;

        /// <summary>
        /// Stores the supplied <paramref name="moduleItems"/> for later use during compilation.
        /// </summary>
        public void SupplyModules(IEnumerable<ModuleItem> moduleItems)
        {
            // Replaces the stored list rather than adding to it; the copy is taken now, so later
            // changes to the caller's sequence do not reach the snapshot.
            _moduleItems = moduleItems.ToImmutableList();
        }

        /// <summary>
        /// Stores the supplied <paramref name="suitcases"/> for later use during compilation.
        /// </summary>
        public void SupplySuitcase(IEnumerable<SuitcaseItem> suitcases)
        {
            _suitcaseItems = suitcases.ToImmutableList();
        }

        public void SupplyPhrasebook(Phrasebook phrasebook)
        {
            _phrasebook = phrasebook;
        }

        public IReadOnlyList<SuitcaseItem> GetSuitcaseItems() => _suitcaseItems;

        public IReadOnlyList<ModuleItem> GetModuleItems() => _moduleItems;

        internal IReadOnlyDictionary<string, ModuleProvider> GetModuleProviders()
        {
            // A new dictionary is built and the phrasebook serialized again on every call.
            // SupplyPhrasebook must have been called first, because a null phrasebook fails here.
            return new Dictionary<string, ModuleProvider>
            {
                { "Phrase", new ModuleProvider(ModuleType.Dictionary, "Phrase", _phrasebook.SerializeToString()) }
            };
        }
    }
}
