using System;
using System.Windows.Forms;

namespace ElbeRix.Controls.TypeControls.SimpleTypes
{
    /// <summary>
    /// A date and time picker with a check box; unchecked means no date is chosen.
    /// </summary>
    public class DateTimeControl : DateTimePicker
    {
        private readonly TypeControlValueChanged valueChanged;
        private bool loading;

        public DateTimeControl(TypeControlValueChanged valueChanged)
        {
            this.valueChanged = valueChanged;
            ShowCheckBox = true;
        }

        public void SetValue(object value, bool notify)
        {
            loading = !notify;
            try
            {
                if (value is DateTime date)
                {
                    Value = date < MinDate ? MinDate : date > MaxDate ? MaxDate : date;
                    Checked = true;
                }
                else
                {
                    Checked = false;
                }
            }
            finally
            {
                loading = false;
            }
        }

        protected override void OnValueChanged(EventArgs eventargs)
        {
            base.OnValueChanged(eventargs);
            if (!loading)
                valueChanged?.Invoke(Checked ? (object)Value : null, false);
        }
    }
}
