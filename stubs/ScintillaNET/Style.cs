// Replacement for ScintillaNET.Style and its collection: how a kind of text is shown.
using System.Collections.Generic;
using System.Drawing;

namespace ScintillaNET
{
    public class Style
    {
        public Font Font { get; set; }
        public Color ForeColor { get; set; } = Color.Empty;
        public Color BackColor { get; set; } = Color.Empty;
        public float Size { get; set; } = 9f;

        internal void CopyFrom(Style other)
        {
            Font = other.Font;
            ForeColor = other.ForeColor;
            BackColor = other.BackColor;
            Size = other.Size;
        }
    }

    public class StyleCollection
    {
        private readonly Scintilla owner;
        private readonly Dictionary<int, Style> styles = new Dictionary<int, Style>();

        internal StyleCollection(Scintilla owner)
        {
            this.owner = owner;
        }

        public Style this[int index]
        {
            get
            {
                if (!styles.TryGetValue(index, out var style))
                    styles[index] = style = new Style();
                return style;
            }
        }

        public Style Default => this[StylesCommon.Default];

        public Style LineNumber => this[StylesCommon.LineNumber];

        /// <summary>Sets the default style back to the editor's own font and colours.</summary>
        public void ResetDefault()
        {
            Default.Font = owner.Font;
            Default.Size = owner.Font.Size;
            Default.ForeColor = owner.ForeColor;
            Default.BackColor = owner.BackColor;
        }

        /// <summary>Copies the default style to every other style and shows the editor in it.</summary>
        public void ClearAll()
        {
            foreach (var pair in styles)
            {
                if (pair.Key != StylesCommon.Default)
                    pair.Value.CopyFrom(Default);
            }
            if (Default.Font != null) owner.Font = Default.Font;
            if (!Default.ForeColor.IsEmpty) owner.ForeColor = Default.ForeColor;
            if (!Default.BackColor.IsEmpty) owner.BackColor = Default.BackColor;
        }
    }
}
