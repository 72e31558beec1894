/*
 * Edits the value of a text input item in a text box, writing every change back to the item and
 * showing the error label while the item reports its output as not acceptable. After each edit the
 * owner's callback is told to recheck the input.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ElbeRix.Flow.Engine.Runtime.UI;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls
{
	public partial class TextInputTesterControl : UserControl, IWantASeparatePrompt
	{
		private readonly TextInputItem textInputItem;
		private readonly Action updateInputAcceptable;
		private static readonly Regex lineBreakNormalizer = new Regex(@"\r\n|\n\r|\n|\r", RegexOptions.Compiled);

		public TextInputTesterControl(TextInputItem textInputItem, Action updateInputAcceptable)
		{
			InitializeComponent();
			// Attached before the initial text is set, so a non-empty starting value raises it
			// once, writes the value back and calls the callback.
			textBox.TextChanged += TextBoxTextChanged;
			
			this.textInputItem = textInputItem;
			this.updateInputAcceptable = updateInputAcceptable;
			textBox.Text = textInputItem.Value;
			textBox.Multiline = textInputItem.Multiline;

			if (this.textInputItem.ForceUppercase)
			{
				textBox.CharacterCasing = CharacterCasing.Upper;
			}
			textBox.UseSystemPasswordChar = textInputItem.PasswordMask;

			CheckForErrors();
		}

		public string Prompt => textInputItem.Prompt;

		private string NormalizeLinebreaks(string input)
		{
			return lineBreakNormalizer.Replace(input, "\r");
		}

		private void TextBoxTextChanged(object sender, EventArgs e)
		{
			if (textInputItem.Multiline)
			{
				// One line gives 20 pixels, two give 40, more give lines times font height; five
				// lines at a 15-pixel font give 75.
				textBox.Height = textBox.Lines.Length <= 1 ? 20 : textBox.Lines.Length == 2 ? 40 : textBox.Lines.Length * textBox.Font.Height;
				textInputItem.Value = NormalizeLinebreaks(textBox.Text);
			}
            else
            {
				textInputItem.Value = textBox.Text;
			}
			CheckForErrors();
			updateInputAcceptable.Invoke();
		}

        private void CheckForErrors()
        {
            if (!textInputItem.IsOutputAcceptable)
            {
				errorLabel.Show();
			}
		else
                errorLabel.Hide();
        }
    }
}
