/*
 * A row of four buttons and a label lets the user step through pages. Set clamps and stores the
 * page and page count, then refreshes the label and the enabled buttons. Each click goes through
 * GoTo, which clamps the target, ignores a click that lands on the current page, and calls Set
 * before raising PageNumberChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Controls.Paging
{
    /// <summary>
    /// Page chooser: first, previous, "page / pages", next and last. The buttons that would leave the
    /// range are disabled; a click changes PageNumber and raises PageNumberChanged.
    /// </summary>
    public class PagingControl3 : UserControl
    {
        private readonly Button firstButton;
        private readonly Button previousButton;
        private readonly Label pageLabel;
        private readonly Button nextButton;
        private readonly Button lastButton;
        /// <summary>
        /// Kept at 1 or more by Set; GoTo and the last button use it as the upper bound.
        /// </summary>
        private int pageCount = 1;

        public PagingControl3()
        {
            Size = new Size(191, 35);
            // Buttons sit at x 0, 30, 131 and 161, each 30 wide, and the label fills 60 to 131, so
            // the row spans the control's 191-pixel width.
            firstButton = CreateButton("«", 0);
            previousButton = CreateButton("‹", 30);
            pageLabel = new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleCenter, Location = new Point(60, 6), Size = new Size(71, 23) };
            nextButton = CreateButton("›", 131);
            lastButton = CreateButton("»", 161);
            Controls.AddRange(new Control[] { firstButton, previousButton, pageLabel, nextButton, lastButton });

            firstButton.Click += (s, e) => GoTo(1);
            // These two clicks may ask for a page outside the range and rely on GoTo to clamp it.
            previousButton.Click += (s, e) => GoTo(PageNumber - 1);
            nextButton.Click += (s, e) => GoTo(PageNumber + 1);
            lastButton.Click += (s, e) => GoTo(pageCount);
            // Starts with the label "1 / 1" and all four buttons disabled.
            Set(1, 1);
        }

        /// <summary>The page shown, from 1.</summary>
        public int PageNumber { get; private set; } = 1;

        /// <summary>Raised after the user moved to another page.</summary>
        public event EventHandler PageNumberChanged;

        /// <summary>Shows the page and the number of pages without raising PageNumberChanged.</summary>
        public void Set(int pageNumber, int pages)
        {
            pageCount = Math.Max(pages, 1);
            // Set(0, 0) gives 1 of 1, and Set(9, 4) gives page 4 of 4.
            PageNumber = Math.Min(Math.Max(pageNumber, 1), pageCount);
            pageLabel.Text = $"{PageNumber} / {pageCount}";
            firstButton.Enabled = previousButton.Enabled = PageNumber > 1;
            nextButton.Enabled = lastButton.Enabled = PageNumber < pageCount;
        }

        private void GoTo(int pageNumber)
        {
            var target = Math.Min(Math.Max(pageNumber, 1), pageCount);
            // Next on page 5 of 5 asks for 6, which clamps to 5, so the method returns without
            // raising the event.
            if (target == PageNumber)
                return;
            // The event is raised only after Set, so handlers already read the new PageNumber.
            Set(target, pageCount);
            PageNumberChanged?.Invoke(this, EventArgs.Empty);
        }

        private static Button CreateButton(string text, int x)
        {
            return new Button
            {
                Text = text,
                FlatStyle = FlatStyle.Flat,
                Location = new Point(x, 6),
                Size = new Size(30, 23),
                FlatAppearance = { BorderSize = 0 }
            };
        }
    }
}
