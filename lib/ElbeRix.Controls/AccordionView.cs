using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls
{
    /// <summary>
    /// Sections stacked from top to bottom, each a gradient header over its content; clicking a
    /// header folds its content in or out. A section added with an empty title has no header.
    /// </summary>
    public class AccordionView : Panel
    {
        private readonly List<Section> sections = new List<Section>();

        public Color HeaderBorderColor { get; set; } = Color.Gray;

        public GradientFillPanel.BorderSidesEnum HeaderBorderSides { get; set; } = GradientFillPanel.BorderSidesEnum.None;

        public Font HeaderFont { get; set; } = SystemFonts.DefaultFont;

        public Color HeaderForeColor { get; set; } = Color.Black;

        public float HeaderGradientAngle { get; set; } = 90F;

        public Color HeaderGradientStartColor { get; set; } = Color.LightGray;

        public Color HeaderGradientEndColor { get; set; } = Color.Silver;

        public Padding HeaderPadding { get; set; } = Padding.Empty;

        /// <summary>
        /// Whether the header of the last clicked section is drawn highlighted.
        /// </summary>
        public bool ShowSelection { get; set; } = true;

        public void Add(string title, Control content)
        {
            var section = new Section { Content = content };
            if (!string.IsNullOrEmpty(title))
            {
                section.Header = new GradientFillPanel
                {
                    Height = HeaderFont.Height + 8 + HeaderPadding.Vertical,
                    GradientStartColor = HeaderGradientStartColor,
                    GradientEndColor = HeaderGradientEndColor,
                    GradientAngle = HeaderGradientAngle,
                    BorderColor = HeaderBorderColor,
                    BorderSides = HeaderBorderSides,
                    Padding = HeaderPadding
                };
                var label = new Label
                {
                    Text = title,
                    Font = HeaderFont,
                    ForeColor = HeaderForeColor,
                    BackColor = Color.Transparent,
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleLeft
                };
                label.Click += (s, e) => Toggle(section);
                section.Header.Click += (s, e) => Toggle(section);
                section.Header.Controls.Add(label);
                Controls.Add(section.Header);
            }

            Controls.Add(content);
            sections.Add(section);
            LayoutSections();
        }

        /// <summary>The sections are placed before the base works out the scroll bars from them.</summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            LayoutSections();
            base.OnLayout(levent);
        }

        private void Toggle(Section section)
        {
            section.Content.Visible = !section.Content.Visible;
            if (ShowSelection)
            {
                foreach (var s in sections)
                {
                    if (s.Header != null)
                    {
                        s.Header.GradientStartColor = s == section ? SystemColors.Highlight : HeaderGradientStartColor;
                    }
                }
            }

            LayoutSections();
        }

        /// <summary>
        /// Places headers and visible contents one below the other across the full width, each
        /// content at its own height (a drag fount sizes itself to its rows); the view scrolls past
        /// the bottom.
        /// </summary>
        private void LayoutSections()
        {
            var width = ClientSize.Width;
            var y = AutoScrollPosition.Y;
            foreach (var section in sections)
            {
                if (section.Header != null)
                {
                    section.Header.SetBounds(0, y, width, section.Header.Height);
                    y += section.Header.Height;
                }

                if (section.Content.Visible)
                {
                    var height = section.Content.PreferredSize.Height;
                    section.Content.SetBounds(0, y, width, height);
                    y += height;
                }
            }
        }

        private sealed class Section
        {
            public GradientFillPanel Header;
            public Control Content;
        }
    }
}
