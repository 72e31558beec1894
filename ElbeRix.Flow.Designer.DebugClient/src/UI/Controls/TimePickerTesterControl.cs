/*
 * Edits an hour-and-minute value of a time picker item with an up-down picker, storing it as
 * "HH:mm" text. A picker whose format is a single space counts as blank and stores an empty value;
 * when the item allows empty, left click fills the picker and right click blanks it.
 */
using ElbeRix.Flow.Engine.Runtime.UI;
using System;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls
{
	using System.Globalization;

	public partial class TimePickerTesterControl : UserControl, IWantASeparatePrompt
	{
		private readonly TimePickerItem timePickerItem;
		private readonly Action updateInputAcceptable;

		public TimePickerTesterControl(TimePickerItem timePickerItem, Action updateInputAcceptable)
        {
	        this.timePickerItem = timePickerItem;
	        this.updateInputAcceptable = updateInputAcceptable;

			InitializeComponent();
			dateTimePicker.CustomFormat = "HH:mm";
			dateTimePicker.Format = DateTimePickerFormat.Custom;
			dateTimePicker.ShowUpDown = true;
			// Wired before the initial value is set, so that assignment writes the picker's value
			// back to the item whenever it changes the picker.
			dateTimePicker.ValueChanged += OnDateTimePickerOnValueChanged;
			if (!string.IsNullOrEmpty(timePickerItem.Value))
			{
				// Throws when the stored value doesn't match "HH:mm".
				dateTimePicker.Value = DateTime.ParseExact(timePickerItem.Value, "HH:mm", CultureInfo.InvariantCulture);
			}
			else if (string.IsNullOrEmpty(timePickerItem.Value) && !timePickerItem.AllowEmpty) // If there is no default value set (in model) for the time picker and AllowEmpty is false
			{
				// Without a value and without AllowEmpty the picker starts at the current time.
				dateTimePicker.Value = DateTime.Now;
			}
			else if (timePickerItem.AllowEmpty)
			{
				// The blank format is set before the value so the handler sees it and stores an
				// empty string.
				dateTimePicker.CustomFormat = " ";
				dateTimePicker.Value = DateTime.FromOADate(0);
			}

            if (timePickerItem.AllowEmpty)
            {
                dateTimePicker.MouseDown += OnMouseDownClick;
            }
		}

		private void OnDateTimePickerOnValueChanged(object sender, EventArgs e)
		{
			// Only hours and minutes are stored, in invariant culture, e.g. 14:30 gives "14:30".
			// A blank picker stores an empty value.
			timePickerItem.Value = dateTimePicker.CustomFormat == " "
				? string.Empty
				: dateTimePicker.Value.ToString("HH:mm", CultureInfo.InvariantCulture);
			updateInputAcceptable.Invoke();
		}

		private void OnMouseDownClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				dateTimePicker.CustomFormat = "HH:mm";
				OnDateTimePickerOnValueChanged(dateTimePicker, EventArgs.Empty);
			}
			else if (e.Button == MouseButtons.Right)
			{
				dateTimePicker.CustomFormat = " ";
				dateTimePicker.Value = DateTime.FromOADate(0);
				OnDateTimePickerOnValueChanged(dateTimePicker, EventArgs.Empty);
			}
		}

		public string Prompt => timePickerItem.Prompt;
	}
}
