/*
 * A clickable header entry that shows an icon, a text label and a warning icon that is hidden by
 * default. Its active state is held in the foreground colour and switches the icon between Image
 * and ActiveImage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    public partial class HeaderMenuItem : UserControl
    {
        public string Text
        {
            get => lblText.Text;
            set => lblText.Text = value;
        }

        public Image Image { get; set; }

        public Image ActiveImage { get; set; }

        public bool IsActive
        {
            // Any colour other than black counts as active, so setting ForeColor anywhere else
            // also changes this result.
            get => ForeColor != Color.Black;
            set
            {
                ForeColor = value ? Color.FromArgb(0, 170, 229) : Color.Black;
                picIcon.Image = value ? ActiveImage : Image;
            }
        }

        public bool ShowWarning
        {
            get => warningIcon.Visible;
            set => warningIcon.Visible = value;
        }

        public HeaderMenuItem(EventHandler click)
        {
            this.DoubleBuffered = true;
            InitializeComponent();
            this.Click += click;
            Load += HeaderMenuItem_Load;
        }

        private void HeaderMenuItem_Load(object sender, EventArgs e)
        {
            // On Load the child controls exist, and clicks on any of them are passed to the item's
            // own Click, so clicking anywhere on the item fires its handlers.
            foreach (var control in Controls)
            {
                ((Control)control).Click += (s, arg) => { OnClick(arg); };
            }
        }
    }
}
