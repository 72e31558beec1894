/*
 * Replaces the base grid with a localized text box for the task name and a label above it. Bind
 * works on a deep copy of the given configuration, or on a new one, and binds that copy's TaskName
 * to the box both ways. Edits therefore land in Configuration, and the caller's object stays
 * untouched.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Controls.Localization;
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
    /// task handed over, one text per language, in the template text editor. A crossing without
    /// configuration starts from an empty one.
    /// </summary>
    public class SwimlaneCrossingForm : ConfigurationGridForm
    {
        private readonly LocalizedStringTextBox2 taskNameEditor = new LocalizedStringTextBox2 { Dock = DockStyle.Top, BorderStyle = BorderStyle.FixedSingle };

        public SwimlaneCrossingForm()
        {
            Controls.Remove(propertyGrid);
            ClientSize = new Size(400, 100);
            Padding = new Padding(8);
            Controls.Add(taskNameEditor);
            // Added after the editor, the top-docked label is docked first and so sits above it.
            Controls.Add(new Label { Text = "Task name", Dock = DockStyle.Top });
        }

        public SwimlaneSwitchConfiguration Configuration { get; private set; }

        public void Bind(SwimlaneSwitchConfiguration configOrNull, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, TranslationContainer translationContainer, IEnumerable<string> languageCodes, string defaultLanguageCode, bool sourceIsHorizontalSwimlane)
        {
            Configuration = configOrNull == null ? new SwimlaneSwitchConfiguration() : DeepClone.Clone(configOrNull);
            // A configuration without a task name gets one created for the given language codes,
            // so the editor always has an object to bind to.
            if (Configuration.TaskName == null)
                Configuration.TaskName = new DesignerLocalizedString(languageCodes);
            taskNameEditor.WireEvents(translationContainer);
            taskNameEditor.BindTwoWay(languageCodes, Configuration.TaskName, variableSpace, modules, defaultLanguageCode);
        }

        public override void SetEditable(bool isEditable)
        {
            // The text box is disabled here in addition to whatever the base switches.
            taskNameEditor.Enabled = isEditable;
            base.SetEditable(isEditable);
        }
    }
}
