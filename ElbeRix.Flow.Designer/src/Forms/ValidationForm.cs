/*
 * Base dialog that refuses to close while DialogResult is None. OkButtonClicked resets the result
 * to None when ValidateOutput, which returns true by default, fails.
 */
using System;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
	public class ValidationForm : Form
	{
		protected ValidationForm()
		{
			FormClosing += InitialStepEditorForm_FormClosing;
		}

		private void InitialStepEditorForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.None)
				e.Cancel = true;
		}

		protected void OkButtonClicked(object sender, EventArgs e)
		{
			if (!ValidateOutput())
				DialogResult = DialogResult.None;
		}

		protected virtual bool ValidateOutput()
		{
			return true;
		}
	}
}
