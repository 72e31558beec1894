using System;
using System.Windows.Forms;

namespace ElbeRix.Controls
{
    /// <summary>
    /// A combo box whose SelectedIndexChanged can be held back while code fills or sets it.
    /// </summary>
    public class ExtendedComboBox : ComboBox
    {
        /// <summary>
        /// While true, index changes raise no SelectedIndexChanged.
        /// </summary>
        public bool SupressIndexChangedEvent { get; set; }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (!SupressIndexChangedEvent)
                base.OnSelectedIndexChanged(e);
        }
    }
}
