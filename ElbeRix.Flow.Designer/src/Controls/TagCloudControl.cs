/*
 * Shows a wrapping set of colored text labels, one per TagControl, with an optional Edit button
 * that runs a caller-supplied action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BradSmith.Controls;

namespace ElbeRix.Flow.Designer.Controls
{
    public partial class TagCloudControl : UserControl
    {
        public TagCloudControl(IEnumerable<TagControl> tags, Action editAction)
        {
            InitializeComponent();
            Font = new Font("Segoe UI", 8.25f);
            buttonEdit.HoverForeColor = Color.FromArgb(0, 192, 192);
            // The button is hidden when no action is given, so a null action is never invoked
            // through it.
            buttonEdit.Visible = editAction != null;
            buttonEdit.Click += (_, __) =>
            {
                editAction();
            };
            SetTags(tags);
        }

        public void SetTags(IEnumerable<TagControl> tags)
        {
            flowLayoutPanel.Controls.Clear(); //must clear to update view

            // A fresh label is built per tag, sized to its text with a small right and bottom
            // margin so tags wrap with gaps.
            foreach (var item in tags)
            {
                var label = new Label
                {
                    Text = item.Text,
                    ForeColor = item.ForeColor,
                    BackColor = item.BackColor,
                    Padding = new Padding(2),
                    Margin = new Padding(0, 0, 3, 3),
                    AutoSize = true
                };
                flowLayoutPanel.Controls.Add(label);
            }

            Invalidate();
        }
    }

    /// <summary>
    /// Plain data for one tag: the text and the colors its label uses.
    /// </summary>
    public class TagControl
    {
        public string Text { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
    }
}
