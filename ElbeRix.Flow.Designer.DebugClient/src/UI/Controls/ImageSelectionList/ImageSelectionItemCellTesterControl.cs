/*
 * Shows one image-selection cell as an 80 by 80 zoomed picture with its caption below, on a
 * light-blue background while the cell is selected. Bind must come first: it stores the cell that
 * Index, IsSelected, SetSelection and clicks all read and write, and fills in the picture and
 * caption. A click flips the cell's IsSelected and then raises cellSelected with that cell, while
 * SetSelection changes it without raising anything.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ElbeRix.Flow.Engine.Runtime.UI;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls.ImageSelectionList
{
    /// <summary>
    /// One picture of an image selection with its caption; a click toggles its selection and
    /// reports the cell through cellSelected.
    /// </summary>
    public class ImageSelectionItemCellTesterControl : UserControl
    {
        private readonly PictureBox pictureBox;
        private readonly Label textLabel;
        private ImageSelectionItemCell cell;

        public event EventHandler<ImageSelectionItemCell> cellSelected;

        public ImageSelectionItemCellTesterControl()
        {
            pictureBox = new PictureBox { Location = new Point(3, 3), Size = new Size(80, 80), SizeMode = PictureBoxSizeMode.Zoom };
            textLabel = new Label { Location = new Point(3, 86), Size = new Size(80, 17), TextAlign = ContentAlignment.MiddleCenter, Font = new Font("Segoe UI", 8.25F) };
            Controls.Add(pictureBox);
            Controls.Add(textLabel);
            Size = new Size(86, 106);
            Margin = new Padding(3);
            // The picture and label cover most of the control, so all three forward their clicks
            // to the same handler.
            Click += OnClick;
            pictureBox.Click += OnClick;
            textLabel.Click += OnClick;
        }

        public int Index => cell.Index;

        public bool IsSelected => cell.IsSelected;

        public ImageSelectionItemCellTesterControl Bind(ImageSelectionItemCell itemCell)
        {
            cell = itemCell;
            textLabel.Text = itemCell.Text;
            // With no image data, the picture box keeps whatever image it already held.
            if (itemCell.ImageData != null)
            {
                using (var stream = new MemoryStream(itemCell.ImageData))
                    pictureBox.Image = new Bitmap(stream);
            }
            ShowSelection();
            return this;
        }

        /// <summary>
        /// Sets the cell's selection without reporting it.
        /// </summary>
        public void SetSelection(bool selected)
        {
            cell.IsSelected = selected;
            ShowSelection();
        }

        private void ShowSelection()
        {
            BackColor = cell.IsSelected ? Color.LightSkyBlue : SystemColors.Control;
        }

        private void OnClick(object sender, EventArgs e)
        {
            // The selection flips before the event is raised, so handlers read the new state from
            // the cell.
            SetSelection(!cell.IsSelected);
            cellSelected?.Invoke(this, cell);
        }
    }
}
