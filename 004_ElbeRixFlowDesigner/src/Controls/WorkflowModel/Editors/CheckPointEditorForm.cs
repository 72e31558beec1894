using System.Collections.Generic;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits a checkpoint step on a copy of its configuration.
    /// </summary>
    public class CheckPointEditorForm : ConfigurationGridForm
    {
        public CheckpointConfiguration Configuration { get; private set; }

        public void Bind(CheckpointConfiguration config, string defaultLanguageCode, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, IEnumerable<string> languageCodes, TranslationContainer translationContainer)
        {
            Configuration = DeepClone.Clone(config);
            ShowConfiguration(Configuration);
        }
    }
}
