/*
 * Paints a round avatar. It is a gray circle until both name and email are set. After that it is a
 * circle colored by a hash of the email, with the name's initials centered in white. SetUserInfo
 * stores the values, works out the initials, requests a repaint and sets the name as the tooltip.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    internal class UserAvatarControl : Control
    {
        private string _name;
        private string _initials;
        private string _email;
        private readonly ToolTip _toolTip;
        /// <summary>
        /// The email hash picks the palette entry, so a given email always gets the same color.
        /// </summary>
        private readonly string[] memberColors = new[] { "#69baca", "#a1d6e2", "#ffb8b8", "#80aff9", "#bed7ff", "#d7d7ee", "#aaffdf", "#fdbf9b", "#cccac8" };


        public UserAvatarControl()
        {
            _toolTip = new ToolTip();
        }

        public void SetUserInfo(string name, string email)
        {
            _name = name;
            _email = email;
            _initials = ToInitials(name);
            Invalidate();
            _toolTip.SetToolTip(this, name);
        }

        private string ToInitials(string name)
        {
            if (name == null) return null;
            name = name.Trim();
            if (name.Length == 0) return "";

            // Splitting on spaces and dropping empty pieces skips repeated spaces; "jane q doe"
            // gives "JD", and a single word gives its first letter in uppercase.
            var parts = name.Split(' ').Where(c => c.Length > 0).ToList();
            if (parts.Count >= 2)
            {
                return char.ToUpperInvariant(parts[0][0]) + "" + char.ToUpperInvariant(parts[parts.Count - 1][0]);
            }

            return char.ToUpperInvariant(name[0]) + "";
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var avatarSquare = GetAvatarSquare();

            if (_email == null || _name == null)
            {
                e.Graphics.FillEllipse(Brushes.Gray, avatarSquare);
                return;
            }

            using (SolidBrush brush = new SolidBrush(ToColor(_email)))
            {
                var sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.FillEllipse(brush, avatarSquare);
                // The text rectangle is shifted down one pixel inside the circle.
                e.Graphics.DrawString(_initials, this.Font, Brushes.White, new RectangleF(avatarSquare.Left, avatarSquare.Top + 1, avatarSquare.Width, avatarSquare.Height), sf);
            }
        }

        private Color ToColor(string email)
        {
            // "ab" hashes to 31*97+98 = 3105, and 3105 % 9 = 0 selects the first palette entry.
            var position = Math.Abs(GetHash(email));
            return ColorTranslator.FromHtml(memberColors[position % memberColors.Length]);
        }

        private int GetHash(string email)
        {
            int hash = 0;
            int multiplier = 31;
            foreach (char ch in email)
            {
                hash = multiplier * hash + ch;
            }
            return hash;
        }

        private Rectangle GetAvatarSquare()
        {
            // The side is the smaller dimension minus one, so the ellipse outline stays inside the
            // control.
            return new Rectangle(0, 0, Math.Min(Width, Height) - 1, Math.Min(Width, Height) - 1);
        }
    }
}
