using System;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.CodeEditor
{
    /// <summary>
    /// Set-up steps for a code editor, each returning the editor so they can be chained.
    /// </summary>
    public static class CodeEditorControlExtensions
    {
        /// <summary>
        /// The editor behaves as a one-line expression box: no line breaks, no wrapping, editable,
        /// and it offers the script pop-up editor for longer texts.
        /// </summary>
        public static CodeEditorControl ConfigureStandardBehaviour(this CodeEditorControl editor)
        {
            editor.Multiline = false;
            editor.WrapText = false;
            editor.IsEditable = true;
            editor.SupportsFlowScriptPopUp = true;
            return editor;
        }

        /// <summary>
        /// Colours the text as a template ("text {expression}") over the given variables and modules.
        /// </summary>
        public static CodeEditorControl ConfigureTokenizer(this CodeEditorControl editor, IVariableSpace variableSpace, IEnvironment<IModule<Symbol>> modules)
        {
            editor.Tokenizer = new TemplateStringTokenizer(variableSpace, null, modules);
            return editor;
        }

        /// <summary>
        /// Shows the string property's value and writes every change of the text back to it.
        /// </summary>
        public static CodeEditorControl ConfigureTwoWayBinding(this CodeEditorControl editor, object target, string propertyName)
        {
            var property = target.GetType().GetProperty(propertyName)
                ?? throw new ArgumentException($"{target.GetType().Name} has no property {propertyName}.", nameof(propertyName));
            editor.Text = property.GetValue(target) as string ?? string.Empty;
            editor.TextChanged += (sender, e) => property.SetValue(target, editor.Text);
            return editor;
        }
    }
}
