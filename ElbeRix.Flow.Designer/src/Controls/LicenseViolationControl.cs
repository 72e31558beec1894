/*
 * Shows a single license violation message in a label that fills the control, and marks its
 * severity through the background color.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace ElbeRix.Flow.Designer.Controls
{
    public class LicenseViolationControl : UserControl
    {
        private IContainer components = null;
        private Label violationMessage;

        public LicenseViolationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Critical gives orange, Warning gives gold, and any other severity gives light sky blue;
        /// each call replaces the text.
        /// </summary>
        public void ShowViolation(string message, ViolationSeverity severity)
        {
            violationMessage.Text = message;
            if (severity == ViolationSeverity.Critical)
            {
                BackColor = Color.Orange;
            }
            else if(severity == ViolationSeverity.Warning)
            {
                BackColor = Color.Gold;
            }
            else
            {
                BackColor = Color.LightSkyBlue;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label fills the 390 by 24 control, which has no margin; ShowViolation replaces its
        /// designer text.
        /// </summary>
        private void InitializeComponent()
        {
            violationMessage = new Label();
            SuspendLayout();
            // 
            // violationMessage
            // 
            violationMessage.Dock = DockStyle.Fill;
            violationMessage.Font = new Font("Arial", 10F, FontStyle.Bold, GraphicsUnit.Point, 238);
            violationMessage.Location = new Point(0, 0);
            violationMessage.Name = "violationMessage";
            violationMessage.Size = new Size(390, 24);
            violationMessage.TabIndex = 0;
            violationMessage.Text = "sample text";
            violationMessage.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // LicenseViolationControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(violationMessage);
            Margin = new Padding(0);
            Name = "LicenseViolationControl";
            Size = new Size(390, 24);
            ResumeLayout(false);
        }
    }
}
