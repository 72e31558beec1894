/*
 * Owner of localized strings that exposes all of them and initializes every one for a given list
 * of languages.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer
{
    interface IMultilanguageStringOwner
    {
        IEnumerable<DesignerLocalizedString> AllMultilanguageStrings { get; }

        void InitializeAllMultilanguageStrings(IEnumerable<string> languages);
    }
}
