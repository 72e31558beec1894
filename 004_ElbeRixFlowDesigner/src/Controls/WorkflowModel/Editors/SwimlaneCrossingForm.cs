using System.Collections.Generic;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits what happens where a sequence arrow crosses into another swimlane: the name of the
    /// task handed over, one text per language. A crossing without configuration starts from an
    /// empty one.
    /// </summary>
    public class SwimlaneCrossingForm : ConfigurationGridForm
    {
        public SwimlaneSwitchConfiguration Configuration { get; private set; }

        public void Bind(SwimlaneSwitchConfiguration configOrNull, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, TranslationContainer translationContainer, IEnumerable<string> languageCodes, string defaultLanguageCode, bool sourceIsHorizontalSwimlane)
        {
            Configuration = configOrNull == null ? new SwimlaneSwitchConfiguration() : DeepClone.Clone(configOrNull);
            if (Configuration.TaskName == null)
                Configuration.TaskName = new DesignerLocalizedString(languageCodes);
            ShowConfiguration(Configuration.TaskName);
        }
    }
}
