using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.DebugClient.UI.Controls
{
    /// <summary>
    /// Shown while a run waits at a join for its parallel tracks; the button moves it on.
    /// </summary>
    public class HoldingTesterControl : UserControl
    {
        public event EventHandler MoveForward;

        public HoldingTesterControl()
        {
            var label = new Label
            {
                Text = "Waiting for the parallel tracks to join.",
                Dock = DockStyle.Top,
                Height = 30,
                TextAlign = ContentAlignment.MiddleLeft
            };
            var button = new Button { Text = "Move forward", Dock = DockStyle.Top, Height = 28 };
            button.Click += (sender, args) => MoveForward?.Invoke(this, EventArgs.Empty);
            Controls.Add(button);
            Controls.Add(label);
            Font = new Font("Segoe UI", 8.25F);
        }
    }
}
