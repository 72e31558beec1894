/*
 * Binds a template text box while working out which languages it should offer. The list is rebuilt
 * on each bind, on each variable-space update and on each change of the wired translation
 * container. It merges the languages given by the caller, those the string already holds and those
 * of the container. Null codes and duplicates are dropped, and first-seen order is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Controls.Localization
{
    /// <summary>
    /// A <see cref="LocalizedStringTextBox"/> for template texts that also follows the languages of
    /// the workflow's translations: without languages given, it edits the languages the string
    /// holds plus those of the wired <see cref="TranslationContainer"/>.
    /// </summary>
    public class LocalizedStringTextBox2 : LocalizedStringTextBox
    {
        private TranslationContainer translationContainer;
        private IEnumerable<string> givenLanguages;
        private string defaultLanguageCode;

        public void BindTwoWay(DesignerLocalizedString value, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules)
        {
            // Without given languages, the list comes only from the string and the container.
            BindTwoWay(null, value, variableSpace, modules, null);
        }

        public void BindTwoWay(IEnumerable<string> languageCodes, DesignerLocalizedString value, IVariableSpace variableSpace,
            IEnvironment<IModule<Symbol>> modules, string defaultLanguage = null)
        {
            // Copied, so later changes to the caller's sequence do not affect future rebinds. Null
            // stays null, which means no given languages.
            givenLanguages = languageCodes?.ToList();
            // An empty default language is treated as none.
            defaultLanguageCode = string.IsNullOrEmpty(defaultLanguage) ? null : defaultLanguage;
            Rebind(value, variableSpace, modules);
        }

        /// <summary>Keeps the text and changes the variables the template may use.</summary>
        public void UpdateVariableSpace(IVariableSpace variableSpace)
        {
            // Value and Modules still hold what was last bound, so only the variable space
            // changes.
            Rebind(Value, variableSpace, Modules);
        }

        /// <summary>Follows the container's languages from now on.</summary>
        public void WireEvents(TranslationContainer container)
        {
            // Unsubscribing from the previous container means only one container drives rebinds at
            // a time.
            if (translationContainer != null)
                translationContainer.Changed -= TranslationContainer_Changed;
            translationContainer = container;
            if (translationContainer != null)
                translationContainer.Changed += TranslationContainer_Changed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                WireEvents(null);
            base.Dispose(disposing);
        }

        private void TranslationContainer_Changed(object sender, EventArgs e)
        {
            // Before the first bind there is nothing to rebind.
            if (Value != null)
                Rebind(Value, VariableSpace, Modules);
        }

        private void Rebind(DesignerLocalizedString value, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules)
        {
            // For example, given ["de"], a string holding "en" and "de", and a container with
            // "fr", the list becomes de, en, fr.
            var languages = (givenLanguages ?? Enumerable.Empty<string>())
                .Concat(value?.Strings?.Select(s => s.LanguageCode) ?? Enumerable.Empty<string>())
                .Concat(translationContainer?.Languages ?? Enumerable.Empty<string>())
                .Where(code => code != null)
                .Distinct()
                .ToList();
            // Calls the base binding with the merged list and the stored default language.
            BindTwoWay(languages, value, variableSpace, modules, defaultLanguageCode, true);
        }
    }
}
