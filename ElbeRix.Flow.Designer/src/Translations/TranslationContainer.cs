/*
 * Holds the current phrasebook and language list. Replacing the phrasebook raises Changed, while
 * setting the languages raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.I18N;

namespace ElbeRix.Flow.Designer.Translations
{
	public class TranslationContainer
	{
		public Phrasebook Phrasebook { get; private set; } = new Phrasebook(new Dictionary<string, Phrase>());

		public IReadOnlyCollection<string> Languages { get; private set; } = Array.Empty<string>();

		/// <summary>
		/// Tries phrase1, phrase2 and onward, and returns the first name the phrasebook environment
		/// has no entry for. With phrase1 and phrase2 taken, it returns phrase3.
		/// </summary>
		public string FindVacantPhraseName() =>
			Enumerable
				.Range(start: 1, count: int.MaxValue - 1)
				.Select(i => $"phrase{i}")
				.SkipWhile(n => Phrasebook.Environment.Get(n).IsSome)
				.First();

		public void SetPhrasebook(Phrasebook phrasebook)
		{
			Phrasebook = phrasebook;
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler Changed;

		public void SetLanguages(IReadOnlyCollection<string> languages)
		{
			Languages = languages;
		}
	}
}
