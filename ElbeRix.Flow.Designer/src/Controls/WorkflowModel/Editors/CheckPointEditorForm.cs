/*
 * Shows a deep copy of a checkpoint configuration in an AmazingPropertyGrid through a reflecting
 * adapter, so edits land on the copy exposed as Configuration and the caller's object is left as
 * it was. Before each property is displayed, any property of type DesignerLocalizedString gets a
 * localized template string control. That control is built from the variable space, modules,
 * language codes, default language and translations passed to Bind.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits a checkpoint step on a copy of its configuration; its localized texts get the
    /// template text editor.
    /// </summary>
    public class CheckPointEditorForm : ConfigurationGridForm
    {
        private readonly AmazingPropertyGrid configurationGrid = new AmazingPropertyGrid { Dock = DockStyle.Fill };

        public CheckPointEditorForm()
        {
            // The inherited grid is swapped for the richer grid, which is brought to the front so
            // it fills the space above the buttons.
            Controls.Remove(propertyGrid);
            Controls.Add(configurationGrid);
            configurationGrid.BringToFront();
        }

        public CheckpointConfiguration Configuration { get; private set; }

        public void Bind(CheckpointConfiguration config, string defaultLanguageCode, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules, IEnumerable<string> languageCodes, TranslationContainer translationContainer)
        {
            // The copy is made before the adapter, so the grid edits exactly the object that
            // Configuration returns after OK.
            Configuration = DeepClone.Clone(config);
            var adapter = new ReflectingPropertyGridAdapter(Configuration);
            adapter.BeforeDisplayProperty += (s, e) =>
            {
                // Only an exact type match counts; properties of a derived type keep the grid's
                // default editor.
                if (e.PropertyInfo.PropertyType == typeof(DesignerLocalizedString))
                    UserStepPropertyGridAdapterHelper.CreateLocalizedTemplateStringControl(e, adapter, variableSpace, languageCodes, defaultLanguageCode, modules, translationContainer);
            };
            configurationGrid.PropertyGridAdapter = adapter;
        }

        public override void SetEditable(bool isEditable)
        {
            configurationGrid.Enabled = isEditable;
            // The base method also sets the OK button's state.
            base.SetEditable(isEditable);
        }
    }
}
