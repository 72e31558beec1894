using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.IconPicker
{
    /// <summary>
    /// Chooses an icon as a background symbol with an optional foreground symbol on it: a preview of
    /// the composition and one button per part, each opening an IconPickerForm. IconChanged is raised
    /// after every pick; ChosenIcons gives the current choice.
    /// </summary>
    public class IconPickerSelector : UserControl
    {
        private readonly PictureBox preview;
        private readonly Button backgroundButton;
        private readonly Button foregroundButton;
        private IconChoice choice = IconChoice.Empty();
        private IMaybe<Color> backgroundColor = Actually.No<Color>();

        public IconPickerSelector()
        {
            this.preview = new PictureBox { Location = new Point(4, 4), Size = new Size(56, 56), SizeMode = PictureBoxSizeMode.CenterImage };
            this.backgroundButton = new Button { Location = new Point(68, 4), Size = new Size(130, 26), Text = "Symbol..." };
            this.foregroundButton = new Button { Location = new Point(68, 34), Size = new Size(130, 26), Text = "Inner symbol..." };
            this.Controls.Add(this.preview);
            this.Controls.Add(this.backgroundButton);
            this.Controls.Add(this.foregroundButton);
            this.backgroundButton.Click += (s, e) => this.OpenPicker(this.backgroundButton, this.choice.Background,
                name => new IconChoice(new IconCodeName(name).ToSome(), this.choice.Foreground));
            this.foregroundButton.Click += (s, e) => this.OpenPicker(this.foregroundButton, this.choice.Foreground,
                name => new IconChoice(this.choice.Background, new IconCodeName(name).ToSome()));
        }

        public event EventHandler IconChanged;

        public IconChoice ChosenIcons() => this.choice;

        /// <summary>Shows the given choice on the given background colour; raises no IconChanged.</summary>
        public void Bind(IconChoice iconChoice, IMaybe<Color> color)
        {
            this.choice = iconChoice ?? IconChoice.Empty();
            this.backgroundColor = color;
            this.RefreshPreview();
        }

        private void OpenPicker(Control button, IMaybe<IconCodeName> current, Func<string, IconChoice> choose)
        {
            var form = new IconPickerForm();
            form.LoadControl(current.Select(n => n.ToString()).Otherwise((string)null));
            form.AnchorPoint = button.PointToScreen(new Point(button.Width / 2, button.Height));
            form.IconPicked += (s, name) =>
            {
                this.choice = choose(name);
                this.RefreshPreview();
                this.IconChanged?.Invoke(this, EventArgs.Empty);
            };
            form.Show(this);
        }

        private void RefreshPreview()
        {
            // A foreground is only kept with a background, so the inner symbol waits for the symbol.
            this.foregroundButton.Enabled = this.choice.Background.IsSome();
            var old = this.preview.Image;
            this.preview.Image = this.choice.Background.IsSome()
                ? IconComposition.IconPreviewRenderer.Render(this.choice.ToString(), this.backgroundColor, 48)
                : null;
            old?.Dispose();
        }
    }
}
