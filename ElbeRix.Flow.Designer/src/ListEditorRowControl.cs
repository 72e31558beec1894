/*
 * One row of a list editor: it hosts a single content control in a panel beside add and remove
 * buttons, and re-raises their clicks as AddButtonClick and RemoveButtonClick with the row as
 * sender. The row keeps the content's width equal to the panel's width, sizes its own height to
 * the content, and passes its back color on to the content.
 */
using System;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer
{
    public partial class ListEditorRowControl : UserControl
    {
        private Control contentControl;

        public static System.Drawing.Image PlusImage { get; private set; }
        public static System.Drawing.Image MinusImage { get; private set; }

        /// <summary>
        /// Loaded once for the type and shared by every row.
        /// </summary>
        static ListEditorRowControl()
        {
            PlusImage = ImageManager.GetImage("Controls.ListEditorInternals", "plus.png");
            MinusImage = ImageManager.GetImage("Controls.ListEditorInternals", "minus.png");
        }

        public ListEditorRowControl()
        {
            InitializeComponent();
        }

        public event EventHandler AddButtonClick;
        public event EventHandler RemoveButtonClick;

        protected override void OnLoad(EventArgs e)
        {
            addButton.Image = PlusImage;
            removeButton.Image = MinusImage;

            // Sender is the row, not the button, so subscribers can tell which row was clicked.
            addButton.Click += (a, b) =>
            {
                if (AddButtonClick != null) AddButtonClick(this, new EventArgs());
            };

            removeButton.Click += (a, b) =>
            {
                if (RemoveButtonClick != null) RemoveButtonClick(this, new EventArgs());
            };

            base.OnLoad(e);
        }

        public override System.Drawing.Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                if (contentControl != null)
                    contentControl.BackColor = value;
            }
        }


        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Only the width follows the panel; the height is set when ContentControl is assigned.
            if (contentControl != null)
                contentControl.Width = contentPanel.Width;
        }

        public Control ContentControl
        {
            get
            {
                return contentControl;
            }

            set
            {
                contentControl = value;

                // Any previous content is removed first, so the panel holds one control.
                contentPanel.Controls.Clear();
                contentPanel.Controls.Add(contentControl);

                // Adjusts the row by the height difference: row 23, panel 23 and content 30 give a
                // row of 30; the panel then takes the content's height.
                Height = Height - contentPanel.Height + contentControl.Height;
                contentPanel.Height = contentControl.Height;
            }
        }
    }
}
