/*
 * Offers a drop-down tree box for picking one connected step, each shown by name and image. Bind
 * fills the box from a step list, preselects the node whose arrow id matches the given selection,
 * and stores the callback last. The change handler wired in the constructor then reports every
 * later node change to that callback. Because the callback is replaced after the preselection, any
 * change event raised while Bind sets the selected node reaches the callback stored before.
 */
using BradSmith.Controls;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.UserStepProperties
{
    /// <summary>
    /// One selectable step. The arrow id identifies it, the name is displayed, and the bitmap is
    /// not created until something reads Image.Value.
    /// </summary>
    public class ConnectedStepInfo
    {
        public ConnectedStepInfo(string arrowId, string stepName, Lazy<Bitmap> stepImage)
        {
            this.ArrowId = arrowId;
            this.StepName = stepName;
            this.Image = stepImage;
        }

        public string ArrowId { get; }

        public string StepName { get; }

        public Lazy<Bitmap> Image { get; }

        public override string ToString() => this.StepName;
    }

    public class ConnectedStepPickerControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private ComboTreeBox combo;

        /// <summary>
        /// Starts as a no-op so change events raised before the first Bind have a target.
        /// </summary>
        private Action<IMaybe<ConnectedStepInfo>> _selectionChanged = _ => { };

        public ConnectedStepPickerControl()
        {
            InitializeComponent();
            this.combo.SelectedNodeChanged += this.Combo_SelectedNodeChanged;
        }

        public void Bind(IReadOnlyCollection<ConnectedStepInfo> steps, IMaybe<ConnectedStepInfo> selection, Action<IMaybe<ConnectedStepInfo>> selectionChanged)
        {
            this.combo.Nodes.Clear();
            // A new image list is made on each Bind so image index i lines up with step i, which
            // is the index given to the matching node below.
            this.combo.Images = new ImageList();
            // Reading Value here forces every lazy bitmap to load.
            this.combo.Images.Images.AddRange(steps.Select(s => s.Image.Value).ToArray());
            this.combo.Nodes.AddRange(steps.Select((s, i) => new ComboTreeNode(s.StepName)
            {
                ImageIndex = i,
                Tag = s
            }).ToArray());
            if (selection.TryGetValue(out var selectedStep))
            {
                // Matches by arrow id, not by reference. If no node matches, FirstOrDefault yields
                // null and nothing is selected.
                this.combo.SelectedNode = this.combo.Nodes.FirstOrDefault(n => (n.Tag as ConnectedStepInfo)?.ArrowId == selectedStep.ArrowId);
            }
            this._selectionChanged = selectionChanged;
        }

        private void Combo_SelectedNodeChanged(object sender, EventArgs e)
        {
            // The tag is the ConnectedStepInfo stored in Bind. With no selected node it is null,
            // and it goes through Actually.IfNotNull to the stored callback.
            this._selectionChanged(Actually.IfNotNull(this.combo.SelectedNode?.Tag as ConnectedStepInfo));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.combo = new ComboTreeBox();
            this.SuspendLayout();
            // 
            // combo
            // 
            this.combo.AllWhite = true;
            this.combo.Dock = DockStyle.Fill;
            this.combo.DroppedDown = false;
            this.combo.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.combo.Location = new Point(0, 0);
            this.combo.Name = "combo";
            this.combo.NullValue = "None";
            this.combo.SelectedNode = null;
            this.combo.Size = new Size(76, 24);
            this.combo.TabIndex = 0;
            // 
            // ConnectedStepPickerControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.combo);
            this.Name = "ConnectedStepPickerControl";
            this.Size = new Size(76, 24);
            this.ResumeLayout(false);
        }
    }
}
