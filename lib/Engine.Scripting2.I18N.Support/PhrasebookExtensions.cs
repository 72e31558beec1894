using System.Linq;
using System.Text.Json;

namespace Engine.Scripting2.I18N.Support
{
    public static partial class PhrasebookExtensions
    {
        /// <summary>
        /// The phrasebook as JSON: one entry per phrase name, holding its message per language
        /// code, e.g. {"greeting":{"en":"Hello {name}","de":"Hallo {name}"}}. An empty phrasebook
        /// gives {}.
        /// </summary>
        public static string SerializeToString(this Phrasebook phrasebook)
        {
            var phrases = phrasebook.Phrases.Values.ToDictionary(p => p.Name, p => p.Message.ToDictionary(m => m.Key, m => m.Value));
            return JsonSerializer.Serialize(phrases);
        }
    }
}
