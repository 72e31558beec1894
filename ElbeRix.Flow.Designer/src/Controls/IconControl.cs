/*
 * Builds a composite icon name from two parts joined by a hyphen. Each of the first two buttons
 * shows one part and, when clicked, opens an IconPickerForm below itself. Picking an icon replaces
 * that part, rejoins the name, shows it on the disabled third button and raises IconChanged.
 * Setting IconStringName splits the name back across the buttons without raising IconChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.IconPicker;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Icons;

namespace ElbeRix.Flow.Designer.Controls
{
    public partial class IconControl : UserControl
    {
        /// <summary>
        /// Assigned by InitializeComponent. Button 1 holds the first part, button 2 the second, and
        /// button 3 the joined result.
        /// </summary>
        IconSelectorButton iconSelectorButton2;
        Label label1;
        IconSelectorButton iconSelectorButton1;
        private Label label2;
        private IconSelectorButton iconSelectorButton3;

        public IconControl()
        {
            InitializeComponent();
            
            iconSelectorButton1.Click += iconSelectorButton1_Click;
            iconSelectorButton2.Click += iconSelectorButton2_Click;
            // The result button only displays the combined icon, so it takes no clicks.
            iconSelectorButton3.Enabled = false;
        }

        public void SetIconResultColor(Color color)
        {
            iconSelectorButton3.InnerBackColor = color;
            // InnerBackColor does not repaint on its own, so the button is invalidated to show the
            // new color.
            iconSelectorButton3.Invalidate();
        }

        public override Color BackColor
        {
            get => base.BackColor;
            set
            {
                base.BackColor = value;
                // The buttons fill their outer area with BackColor when painting, so they are kept
                // in step with this control.
                iconSelectorButton1.BackColor = value;
                iconSelectorButton2.BackColor = value;
                iconSelectorButton3.BackColor = value;
            }
        }
        
        private string iconStringName;
        public string IconStringName
        {
            get => iconStringName;
            set
            {
                iconStringName = value;
                // For example, "a-b" puts "a" on the first button and "b" on the second, while "a"
                // gives "a" and an empty second part.
                iconSelectorButton1.ImageString = FirstPart(iconStringName);
                iconSelectorButton2.ImageString = SecondPart(iconStringName);
                iconSelectorButton3.ImageString = iconStringName;
            }
        }

        public event EventHandler IconChanged;

        #region Control line

        void iconSelectorButton1_Click(object sender, EventArgs e)
        {
            var f = new IconPickerForm();
            f.LoadControl(iconSelectorButton1.ImageString);

            // Anchors the picker at the button's horizontal center, 7 pixels above its bottom
            // edge, in screen coordinates. For the first button at (3,3), sized 42, this is client
            // point (24,38).
            var point = PointToScreen(new Point(
                iconSelectorButton1.Location.X + iconSelectorButton1.Width / 2,
                iconSelectorButton1.Location.Y + iconSelectorButton1.Height - 7));
                    
            f.IconPicked += FirstPickerFormOnIconPicked;
            f.AnchorPoint = point;
            f.Show(this);
        }

        private void FirstPickerFormOnIconPicked(object sender, string s)
        {
            iconSelectorButton1.ImageString = s;
            // Rebuilt from both buttons so the part not picked here is kept.
            iconStringName = CreateJoinedImageString(iconSelectorButton1.ImageString, 
                iconSelectorButton2.ImageString);
            iconSelectorButton3.ImageString = iconStringName;
            IconChanged?.Invoke(this, EventArgs.Empty);
        }

        private static string CreateJoinedImageString(string firstPart, string secondPart)
        {
            // A missing second part yields the first part alone: ("a", "") gives "a", and ("a",
            // "b") gives "a-b".
            if(string.IsNullOrEmpty(secondPart))
                return firstPart;
            return string.Join("-", firstPart, secondPart);
        }

        void iconSelectorButton2_Click(object sender, EventArgs e)
        {
            var f = new IconPickerForm();
            f.LoadControl(this.iconSelectorButton2.ImageString);

            var point = this.PointToScreen(new Point(
                this.iconSelectorButton2.Location.X + this.iconSelectorButton2.Width / 2,
                this.iconSelectorButton2.Location.Y + this.iconSelectorButton2.Height - 7));

            f.IconPicked += SecondPickerFormOnIconPicked;
            f.AnchorPoint = point;
            f.Show(this);
        }

        private void SecondPickerFormOnIconPicked(object sender, string s)
        {
            iconSelectorButton2.ImageString = s;
            iconStringName = CreateJoinedImageString(iconSelectorButton1.ImageString, 
                iconSelectorButton2.ImageString);
            iconSelectorButton3.ImageString = iconStringName;
            IconChanged?.Invoke(this, EventArgs.Empty);
        }

        private static string SecondPart(string imageString)
        {
            if (imageString != null && imageString.Contains("-"))
                return imageString.Split('-')[1];
            return string.Empty;
        }

        private static string FirstPart(string imageString)
        {
            if (imageString != null && imageString.Contains("-"))
                return imageString.Split('-')[0];
            // With no hyphen, the whole string, including null, is the first part.
            return imageString;
        }
        #endregion
    }
}
