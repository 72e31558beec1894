// Stand-in for Aga.Controls.Tree.NodeControls.BaseTextControl (Aga.Controls is not served for net48).
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// Draws the bound value as text; the label comes from GetLabel, the font from GetCustomFont
    /// when HasCustomFont says so.
    /// </summary>
    public abstract class BaseTextControl : EditableControl
    {
        private Font font;

        public Font Font
        {
            get { return this.font ?? this.Parent?.Font ?? Control.DefaultFont; }
            set { this.font = value; }
        }

        public HorizontalAlignment TextAlign { get; set; }

        public bool UseCompatibleTextRendering { get; set; }

        /// <summary>
        /// Raised after an edit changed the node's label.
        /// </summary>
        public event System.EventHandler LabelChanged;

        protected virtual void OnLabelChanged()
        {
            this.LabelChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public bool IncrementalSearchEnabled { get; set; }

        public StringTrimming Trimming { get; set; }

        public virtual string GetLabel(TreeNodeAdv node)
        {
            var value = this.GetValue(node);
            return value?.ToString() ?? string.Empty;
        }

        protected virtual bool HasCustomFont(TreeNodeAdv node)
        {
            return false;
        }

        protected virtual Font GetCustomFont(TreeNodeAdv node)
        {
            return this.Font;
        }

        /// <summary>
        /// Whether the node's text is acceptable; text that is not is drawn in the invalid colour.
        /// </summary>
        protected virtual bool ValidateNode(TreeNodeAdv node)
        {
            return true;
        }

        protected virtual Color GetInvalidNodeTextColor()
        {
            return SystemColors.GrayText;
        }

        protected Size GetLabelSize(TreeNodeAdv node, DrawContext context)
        {
            var font = context.Font ?? this.GetDrawFont(node);
            var size = TextRenderer.MeasureText(this.GetLabel(node), font);
            return new Size(size.Width + this.LeftMargin, size.Height);
        }

        public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
        {
            context.Font = this.GetDrawFont(node);
            return this.GetLabelSize(node, context);
        }

        public override void Draw(TreeNodeAdv node, DrawContext context)
        {
            var bounds = context.Bounds;
            bounds.X += this.LeftMargin;
            bounds.Width -= this.LeftMargin;
            var color = !this.ValidateNode(node) ? this.GetInvalidNodeTextColor()
                : context.DrawSelection && node.IsSelected ? SystemColors.HighlightText
                : context.Enabled ? SystemColors.ControlText : SystemColors.GrayText;
            // This stub always draws the label left-aligned, vertically centred and cut with an
            // end ellipsis through TextRenderer, ignoring TextAlign, Trimming and
            // UseCompatibleTextRendering; the Aga.Controls class applies the alignment and
            // trimming and chooses its text renderer by UseCompatibleTextRendering.
            TextRenderer.DrawText(context.Graphics, this.GetLabel(node), this.GetDrawFont(node), bounds, color, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        private Font GetDrawFont(TreeNodeAdv node)
        {
            return this.HasCustomFont(node) ? this.GetCustomFont(node) : this.Font;
        }
    }
}
