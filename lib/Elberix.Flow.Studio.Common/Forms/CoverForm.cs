using System.Drawing;
using System.Windows.Forms;

namespace Elberix.Flow.Studio.Common.Forms
{
    /// <summary>
    /// A dimming layer laid over a window while a dialog runs on top of it, so the dialog stands
    /// out and the window behind cannot be clicked.
    /// </summary>
    public class CoverForm : Form
    {
        private CoverForm(Form owner)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.Black;
            Opacity = 0.3;
            Bounds = owner.Bounds;
        }

        /// <summary>
        /// Covers the owner, shows the form as a dialog above the cover and removes the cover when
        /// the dialog closes. Without an owner the form is shown as a plain dialog.
        /// </summary>
        public static DialogResult Show(Form owner, Form form)
        {
            if (owner == null || !owner.Visible)
            {
                return form.ShowDialog();
            }

            using (var cover = new CoverForm(owner))
            {
                cover.Show(owner);
                try
                {
                    return form.ShowDialog(cover);
                }
                finally
                {
                    cover.Close();
                }
            }
        }
    }
}
