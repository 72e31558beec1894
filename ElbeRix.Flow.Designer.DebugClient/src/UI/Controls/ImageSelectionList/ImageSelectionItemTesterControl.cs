/*
 * Shows each cell of an image selection item as a child control in a scrolling flow panel. The
 * constructor creates and binds one control per item cell, subscribes to its cellSelected event
 * and records it in cellsControls. OnCellSelected uses that list to clear other selections when
 * the item's template is single-select, then invokes updateInputAcceptable. Prompt passes the
 * item's prompt through.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Runtime.UI;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls.ImageSelectionList
{
    public class ImageSelectionItemTesterControl : UserControl, IWantASeparatePrompt
    {
        private readonly ImageSelectionItem imageSelectionItem;
        private readonly Action updateInputAcceptable;
        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel flowLayoutPanel1;
        /// <summary>
        /// Holds the same cell controls as the flow panel, typed, so OnCellSelected can find the
        /// selected ones.
        /// </summary>
        private readonly List<ImageSelectionItemCellTesterControl> cellsControls = new List<ImageSelectionItemCellTesterControl>();

        public ImageSelectionItemTesterControl(ImageSelectionItem imageSelectionItem, Action updateInputAcceptable)
        {
            // Must run first so that flowLayoutPanel1 exists before the cell controls are added to
            // it.
            this.InitializeComponent();
            this.imageSelectionItem = imageSelectionItem;
            this.updateInputAcceptable = updateInputAcceptable;
            // Keeps the control as wide as its new parent; when detached (no parent) the current
            // width is kept.
            this.ParentChanged += (sender, args) => this.Width = this.Parent?.Width ?? this.Width;
            foreach (var cell in this.imageSelectionItem.Cells)
            {
                var cellControl = new ImageSelectionItemCellTesterControl().Bind(cell);
                // Each cell control reports its selection changes here.
                cellControl.cellSelected += this.OnCellSelected;
                this.flowLayoutPanel1.Controls.Add(cellControl);
                this.cellsControls.Add(cellControl);
            }
        }

        public string Prompt => this.imageSelectionItem.Prompt;

        /// <summary>
        /// Enforces single selection: selecting a picture clears every other selected one.
        /// Every change, selecting or deselecting in either mode, calls updateInputAcceptable.
        /// </summary>
        private void OnCellSelected(object sender, ImageSelectionItemCell item)
        {
            if (!this.imageSelectionItem.Template.MultiSelect &&
                item.IsSelected)
            {
                // Compares by Index so the cell just selected is never cleared, even though its
                // control is also in cellsControls.
                foreach (var c in this.cellsControls.Where(c => c.IsSelected && item.Index != c.Index))
                {
                    c.SetSelection(false);
                }
            }
            this.updateInputAcceptable.Invoke();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AutoScroll lets the panel scroll when the pictures do not fit its size.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.Dock = DockStyle.Fill;
            this.flowLayoutPanel1.Location = new Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(378, 309);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // ImageSelectionItemTesterControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "ImageSelectionItemTesterControl";
            this.Size = new Size(378, 309);
            this.ResumeLayout(false);
        }
    }
}
