using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Branding
{
    /// <summary>
    /// One colour of a theme: a swatch and its hex code. Clicking the swatch opens a colour dialog;
    /// a typed or picked colour raises ColorHexCodesChanged with the new "#RRGGBB" code.
    /// </summary>
    public class ColorDetail : UserControl
    {
        private readonly Panel swatch = new Panel { Dock = DockStyle.Left, Width = 24, BorderStyle = BorderStyle.FixedSingle, Cursor = Cursors.Hand };
        private readonly TextBox hexBox = new TextBox { Dock = DockStyle.Fill };
        private bool readOnly;

        public ColorDetail(int index)
        {
            Index = index;
            Height = 24;
            Controls.Add(hexBox);
            Controls.Add(swatch);
            swatch.Click += (s, e) => PickColor();
            hexBox.Leave += (s, e) => ApplyHex(hexBox.Text);
            hexBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) ApplyHex(hexBox.Text); };
        }

        public int Index { get; }

        public string HexCode { get; private set; }

        public event Action<string> ColorHexCodesChanged;

        /// <summary>
        /// Shows the colour; a read-only detail (the default theme) cannot be changed.
        /// </summary>
        public void Bind(string hexCode, bool readOnly)
        {
            this.readOnly = readOnly;
            hexBox.ReadOnly = readOnly;
            Show(hexCode);
        }

        private void Show(string hexCode)
        {
            HexCode = hexCode;
            hexBox.Text = hexCode;
            swatch.BackColor = TryParse(hexCode, out var color) ? color : Color.Empty;
        }

        private void PickColor()
        {
            if (readOnly) return;
            using (var dialog = new ColorDialog { FullOpen = true })
            {
                if (TryParse(HexCode, out var color)) dialog.Color = color;
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                ApplyHex(string.Format("#{0:X2}{1:X2}{2:X2}", dialog.Color.R, dialog.Color.G, dialog.Color.B));
            }
        }

        /// <summary>
        /// An invalid code puts the last valid one back; an unchanged code raises nothing.
        /// </summary>
        private void ApplyHex(string hexCode)
        {
            if (readOnly) return;
            hexCode = (hexCode ?? "").Trim();
            if (!hexCode.StartsWith("#")) hexCode = "#" + hexCode;
            if (!TryParse(hexCode, out _))
            {
                Show(HexCode);
                return;
            }
            hexCode = hexCode.ToUpperInvariant();
            if (string.Equals(hexCode, HexCode, StringComparison.OrdinalIgnoreCase))
            {
                Show(HexCode);
                return;
            }
            Show(hexCode);
            ColorHexCodesChanged?.Invoke(hexCode);
        }

        private static bool TryParse(string hexCode, out Color color)
        {
            color = Color.Empty;
            if (string.IsNullOrEmpty(hexCode) || hexCode.Length != 7 || hexCode[0] != '#') return false;
            if (!int.TryParse(hexCode.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out var rgb)) return false;
            color = Color.FromArgb((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
            return true;
        }
    }
}
