/*
 * A user control wraps a borderless text box docked inside its padding, so the box appears with a
 * small margin. Its height starts at one line plus padding and becomes a fixed 60 with a vertical
 * scroll bar once the box turns multiline. The background colour follows ReadOnly and Enabled, so
 * the padding strip matches the box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// A grid editor holding one borderless text box with a little padding around it. Text and
    /// ReadOnly pass through to the box; a multiline box makes the container taller.
    /// </summary>
    public class TextBoxContainer : UserControl
    {
        private const int MultilineHeight = 60;

        public TextBoxContainer()
        {
            Padding = new Padding(3, 3, 3, 0);
            BackColor = SystemColors.Window;
            TextBox = new TextBox { BorderStyle = BorderStyle.None, Dock = DockStyle.Fill };
            TextBox.MultilineChanged += (s, e) =>
            {
                // Only a switch to multiline is handled; a switch back leaves the height and
                // scroll bars unchanged.
                if (TextBox.Multiline)
                {
                    TextBox.ScrollBars = ScrollBars.Vertical;
                    Height = MultilineHeight;
                }
            };
            Controls.Add(TextBox);
            // Padding adds 3 + 0 = 3 pixels to the box's preferred one-line height.
            Height = TextBox.PreferredHeight + Padding.Vertical;
        }

        public TextBox TextBox { get; }

        public override string Text
        {
            get { return TextBox.Text; }
            set { TextBox.Text = value; }
        }

        public bool ReadOnly
        {
            get { return TextBox.ReadOnly; }
            set
            {
                TextBox.ReadOnly = value;
                TextBox.BackColor = value ? SystemColors.Control : SystemColors.Window;
                // Copied to the container so the padding around the box shows the same colour.
                BackColor = TextBox.BackColor;
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // Being disabled or read-only each give the Control colour, but only the container is
            // recoloured here, not the box.
            BackColor = Enabled && !TextBox.ReadOnly ? SystemColors.Window : SystemColors.Control;
        }
    }
}
