/*
 * Exposes a TranslationContainer's phrasebook as a script module and a type container.
 */
using Engine.Scripting2;
using Engine.Scripting2.I18N;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Translations
{
	internal class PhrasebookModule: IModule<Symbol>, ITypeContainer
	{
		public PhrasebookModule(TranslationContainer container)
		{
			Container = container;
		}

		/// <summary>
		/// Each property reads Container.Phrasebook when it is accessed, so after SetPhrasebook
		/// swaps the phrasebook, the module reports the new one.
		/// </summary>
		public IEnvironment<Symbol> Environment => Container.Phrasebook.Environment;

		public IEnvironment<IModule<Symbol>> Modules => Container.Phrasebook.Modules;

		public IEnvironment<TypeConstructor> Types => Container.Phrasebook.Types;

		public IEnvironment<ITypeContainer> TypeContainers => Container.Phrasebook.TypeContainers;

		public TranslationContainer Container { get; }
	}
}
