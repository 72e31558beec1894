/*
 * A monitoring panel with four text-only tab buttons (Tasks, Applications, Help requests,
 * Concurrent Sessions) above a panel that hosts one MonitoringOverviewControl. A click on a
 * button, or the overview raising TaskOverviewActivated, first asks the overview to show the
 * matching view and then marks that button as the selected tab through its SelectedTab flag and
 * fore colour. The overview is only created in OnLoad, so every tab handler and
 * RefreshApplicationMonitored depend on the control having loaded. The HelpRequests feature flag
 * is read both in the constructor, which hides the third button and moves the others, and in
 * OnPaint, which draws the grey separator lines to match that layout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.Monitoring;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Coding.FeatureFlags;

namespace ElbeRix.Flow.Designer.Dockables
{
    public class MonitoringArea : UserControl
    {
        /// <summary>
        /// Raises ReleaseThrottle after this control's size changes, which leads to a full repaint
        /// of the separator lines.
        /// </summary>
        private Flow.Designer.Helpers.SizeChangeThrottler sizeChangeThrottler;
        private IContainer components;
        private Panel panel;
        /// <summary>
        /// Buttons 1 to 4 are the Tasks, Applications, Help requests and Concurrent Sessions tabs,
        /// in that order from left to right in both layouts.
        /// </summary>
        private ElbeRix.Controls.TextOnlyButton textOnlyButton1;
        private ElbeRix.Controls.TextOnlyButton textOnlyButton2;
        private ElbeRix.Controls.TextOnlyButton textOnlyButton3;
        private FlowHelpProvider flowHelpProvider;
        private ElbeRix.Controls.TextOnlyButton textOnlyButton4;

        /// <summary>
        /// Null until OnLoad creates it, and the By* handlers and RefreshApplicationMonitored call
        /// into it without a null check.
        /// </summary>
        private MonitoringOverviewControl MonitoringOverview { get; set; }

        /// <summary>
        /// Both colours are captured once from the first button: its hover colour marks the
        /// selected tab, and its designer fore colour (gray) marks the unselected ones.
        /// </summary>
        private Color SelectColor { get; }

        private Color UnselectColor { get; }

        public MonitoringArea()
        {
            InitializeComponent();


            // Each handler switches the overview's view before it updates the tab highlight.
            this.textOnlyButton1.Click += (s, e) => ByTaskTab();
            this.textOnlyButton2.Click += (s, e) => ByApplicationTab();
            this.textOnlyButton3.Click += (s, e) => ByHelpRequests();
            this.textOnlyButton4.Click += (s, e) => ByConcurrentSessions();
            this.textOnlyButton1.DrawLines = true;
            this.textOnlyButton2.DrawLines = true;
            this.textOnlyButton3.DrawLines = true;
            this.textOnlyButton4.DrawLines = true;

            // These are read before any SelectedTab* call changes fore colours, so UnselectColor
            // holds the designer's gray and not a selected colour.
            SelectColor = this.textOnlyButton1.HoverForeColor;
            UnselectColor = this.textOnlyButton1.ForeColor;

            sizeChangeThrottler = new SizeChangeThrottler(this, 100);
            sizeChangeThrottler.ReleaseThrottle += SizeChangeThrottler_ReleaseThrottle;

            //Feature support
            FeatureSet flags = FeatureSet.Local;
            // Without the HelpRequests feature, the third tab is hidden and the other three move
            // to fixed positions. OnPaint checks the same flag so that its lines follow this
            // layout.
            if (!flags.HasFeature(FlowFeature.HelpRequests))
            {
                this.textOnlyButton3.Visible = false;
                this.textOnlyButton1.Location = new System.Drawing.Point(139, 22);
                this.textOnlyButton2.Location = new System.Drawing.Point(270, 22);
                this.textOnlyButton4.Location = new System.Drawing.Point(420, 22);
            }
        }

        /// <summary>
        /// The right end of every separator depends on Width, so the whole control is redrawn once
        /// the throttler releases.
        /// </summary>
        private void SizeChangeThrottler_ReleaseThrottle()
        {
            this.Invalidate();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                // SelectedTabTask touches only the buttons, so the Tasks highlight can be set
                // before MonitoringOverview exists.
                this.SelectedTabTask();

                //Monitoring task bar
                this.MonitoringOverview = new MonitoringOverviewControl { Dock = DockStyle.Fill };
                // This keeps the tab highlight in step when the overview itself switches to its
                // task view.
                this.MonitoringOverview.TaskOverviewActivated += () => this.ByTaskTab();
                // Clearing first leaves the overview as the panel's only child.
                this.panel.Controls.Clear();
                this.panel.Controls.Add(MonitoringOverview);
            }
            catch (Exception ex)
            {
                // A failure while setting up the overview is shown in a message box instead of
                // escaping OnLoad, and MonitoringOverview may then still be null.
                MessageBox.Show(ex.Message, "Load monitoring task list exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void RefreshApplicationMonitored()
        {
            MonitoringOverview.RefreshApplicationMonitored();
        }

        private void ByTaskTab()
        {
            this.MonitoringOverview.ShowMonitoringTaskOverview();
            this.SelectedTabTask();
        }

        private void ByApplicationTab()
        {
            this.MonitoringOverview.ShowMonitoringApplicationOverview();
            this.SelectedTabApplication();
        }

        private void ByHelpRequests()
        {
            this.MonitoringOverview.ShowHelpRequestsOverview();
            this.SelectedTabHelpRequests();
        }

        private void ByConcurrentSessions()
        {
            this.MonitoringOverview.ShowConcurrentSessionsOverview();

            SelectedTabConcurrentSessions();
        }

        /// <summary>Handles the Paint event</summary>
        /// <param name="e">Event Arguments</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Separators are 1-pixel light grey lines at button1.Bottom - 1, which is y = 52 for
            // the designer layout (top 22, height 31). They run between a 20-pixel left margin and
            // Width - 20.
            Pen pen = new Pen(Color.LightGray, 1);
            FeatureSet flags = FeatureSet.Local;

            if (!flags.HasFeature(FlowFeature.HelpRequests))
            {
                // In the three-tab layout, lines run from the left margin to the Tasks button,
                // between the Tasks and Applications buttons, and from the Applications button's
                // right edge to the right margin.
                int xApplicationsEnd = this.textOnlyButton2.Location.X + this.textOnlyButton2.Width;
                int xTasksEnd = this.textOnlyButton1.Location.X + this.textOnlyButton1.Width;
                int xTasksStart = this.textOnlyButton1.Location.X;

                e.Graphics.DrawLine(pen, 20, this.textOnlyButton1.Bottom - 1, xTasksStart, this.textOnlyButton1.Bottom - 1);
                e.Graphics.DrawLine(pen, xApplicationsEnd, this.textOnlyButton1.Bottom - 1, this.Width - 20, this.textOnlyButton1.Bottom - 1);
                e.Graphics.DrawLine(pen, xTasksEnd, this.textOnlyButton1.Bottom - 1, this.textOnlyButton2.Location.X, this.textOnlyButton1.Bottom - 1);

                pen.Dispose();

                return;
            }

            //0
            int xFirst = this.textOnlyButton1.Location.X;
            int xSecond = this.textOnlyButton1.Location.X + this.textOnlyButton1.Width;

            //1
            int xThird = this.textOnlyButton2.Location.X;
            int xFourth = this.textOnlyButton2.Location.X + this.textOnlyButton2.Width;

            //2
            int xFivetool = this.textOnlyButton3.Location.X;
            int xFive = this.textOnlyButton3.Location.X + this.textOnlyButton3.Width;

            //3
            int xSixtool = this.textOnlyButton4.Location.X;
            int xSix = this.textOnlyButton4.Location.X + this.textOnlyButton4.Width;

            // Each line runs from one button's right edge to the next button's left edge, plus the
            // two outer margins. At the designer positions and a width of 616, that gives 20 to
            // 13, 114 to 135, 247 to 270, 382 to 394 and 536 to 596.
            e.Graphics.DrawLine(pen, 20, this.textOnlyButton1.Bottom - 1, xFirst, this.textOnlyButton1.Bottom - 1);
            e.Graphics.DrawLine(pen, xSecond, this.textOnlyButton1.Bottom - 1, xThird, this.textOnlyButton1.Bottom - 1);
            e.Graphics.DrawLine(pen, xFourth, this.textOnlyButton1.Bottom - 1, xFivetool, this.textOnlyButton1.Bottom - 1);

            e.Graphics.DrawLine(pen, xFive, this.textOnlyButton1.Bottom - 1, xSixtool, this.textOnlyButton1.Bottom - 1);
            e.Graphics.DrawLine(pen, xSix, this.textOnlyButton1.Bottom - 1, this.Width - 20, this.textOnlyButton1.Bottom - 1);

            pen.Dispose();
            return;
        }

        /// <summary>
        /// Makes the Tasks button the only selected tab with SelectColor and gives the other three
        /// UnselectColor. Each SelectedTab* method does the same for its own button.
        /// </summary>
        private void SelectedTabTask()
        {
            textOnlyButton1.SelectedTab = true;
            textOnlyButton2.SelectedTab = textOnlyButton3.SelectedTab = textOnlyButton4.SelectedTab = false;
            this.textOnlyButton1.ForeColor = SelectColor;
            this.textOnlyButton2.ForeColor = this.textOnlyButton3.ForeColor = this.textOnlyButton4.ForeColor = UnselectColor;
            this.textOnlyButton2.Invalidate();
            this.textOnlyButton3.Invalidate();
            this.textOnlyButton4.Invalidate();
        }

        private void SelectedTabApplication()
        {
            textOnlyButton2.SelectedTab = true;
            textOnlyButton1.SelectedTab = textOnlyButton3.SelectedTab = textOnlyButton4.SelectedTab = false;
            this.textOnlyButton2.ForeColor = SelectColor;
            this.textOnlyButton1.ForeColor = this.textOnlyButton3.ForeColor = this.textOnlyButton4.ForeColor = UnselectColor;
            this.textOnlyButton1.Invalidate();
            this.textOnlyButton2.Invalidate();
            this.textOnlyButton4.Invalidate();
        }

        private void SelectedTabHelpRequests()
        {
            textOnlyButton3.SelectedTab = true;
            textOnlyButton1.SelectedTab = textOnlyButton2.SelectedTab = textOnlyButton4.SelectedTab = false;
            this.textOnlyButton3.ForeColor = SelectColor;
            this.textOnlyButton1.ForeColor = this.textOnlyButton2.ForeColor = this.textOnlyButton4.ForeColor = UnselectColor;
            this.textOnlyButton1.Invalidate();
            this.textOnlyButton2.Invalidate();
            this.textOnlyButton4.Invalidate();
        }

        private void SelectedTabConcurrentSessions()
        {
            this.textOnlyButton4.SelectedTab = true;
            this.textOnlyButton1.SelectedTab = textOnlyButton2.SelectedTab = this.textOnlyButton3.SelectedTab = false;
            this.textOnlyButton4.ForeColor = SelectColor;
            this.textOnlyButton1.ForeColor = this.textOnlyButton2.ForeColor = this.textOnlyButton3.ForeColor = UnselectColor;
            this.textOnlyButton1.Invalidate();
            this.textOnlyButton2.Invalidate();
            this.textOnlyButton3.Invalidate();
        }
        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The buttons sit at y 22 with height 31 and are anchored only to the top. The panel
        /// starts at y 59 below them and stretches with the control, and the help provider attaches
        /// a help keyword to this control.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel = new System.Windows.Forms.Panel();
            this.textOnlyButton1 = new ElbeRix.Controls.TextOnlyButton();
            this.textOnlyButton2 = new ElbeRix.Controls.TextOnlyButton();
            this.textOnlyButton3 = new ElbeRix.Controls.TextOnlyButton();
            this.flowHelpProvider = new ElbeRix.Flow.Designer.FlowHelpProvider();
            this.textOnlyButton4 = new ElbeRix.Controls.TextOnlyButton();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel.Location = new System.Drawing.Point(0, 59);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(616, 211);
            this.panel.TabIndex = 1;
            // 
            // textOnlyButton1
            // 
            this.textOnlyButton1.ActiveForeColor = System.Drawing.Color.Black;
            this.textOnlyButton1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.textOnlyButton1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.textOnlyButton1.DisabledForeColor = System.Drawing.Color.LightGray;
            this.textOnlyButton1.DrawLines = false;
            this.textOnlyButton1.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textOnlyButton1.ForeColor = System.Drawing.Color.Gray;
            this.textOnlyButton1.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(229)))));
            this.textOnlyButton1.Location = new System.Drawing.Point(13, 22);
            this.textOnlyButton1.Name = "textOnlyButton1";
            this.textOnlyButton1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.textOnlyButton1.SelectedTab = false;
            this.textOnlyButton1.Size = new System.Drawing.Size(101, 31);
            this.textOnlyButton1.TabIndex = 2;
            this.textOnlyButton1.Text = "Tasks";
            // 
            // textOnlyButton2
            // 
            this.textOnlyButton2.ActiveForeColor = System.Drawing.Color.Black;
            this.textOnlyButton2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.textOnlyButton2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.textOnlyButton2.DisabledForeColor = System.Drawing.Color.LightGray;
            this.textOnlyButton2.DrawLines = false;
            this.textOnlyButton2.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textOnlyButton2.ForeColor = System.Drawing.Color.Gray;
            this.textOnlyButton2.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(229)))));
            this.textOnlyButton2.Location = new System.Drawing.Point(135, 22);
            this.textOnlyButton2.Name = "textOnlyButton2";
            this.textOnlyButton2.SelectedTab = false;
            this.textOnlyButton2.Size = new System.Drawing.Size(112, 31);
            this.textOnlyButton2.TabIndex = 3;
            this.textOnlyButton2.Text = "Applications";
            // 
            // textOnlyButton3
            // 
            this.textOnlyButton3.ActiveForeColor = System.Drawing.Color.Black;
            this.textOnlyButton3.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.textOnlyButton3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.textOnlyButton3.DisabledForeColor = System.Drawing.Color.LightGray;
            this.textOnlyButton3.DrawLines = false;
            this.textOnlyButton3.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textOnlyButton3.ForeColor = System.Drawing.Color.Gray;
            this.textOnlyButton3.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(229)))));
            this.textOnlyButton3.Location = new System.Drawing.Point(270, 22);
            this.textOnlyButton3.Name = "textOnlyButton3";
            this.textOnlyButton3.SelectedTab = false;
            this.textOnlyButton3.Size = new System.Drawing.Size(112, 31);
            this.textOnlyButton3.TabIndex = 4;
            this.textOnlyButton3.Text = "Help requests";
            // 
            // textOnlyButton4
            // 
            this.textOnlyButton4.ActiveForeColor = System.Drawing.Color.Black;
            this.textOnlyButton4.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.textOnlyButton4.Cursor = System.Windows.Forms.Cursors.Hand;
            this.textOnlyButton4.DisabledForeColor = System.Drawing.Color.LightGray;
            this.textOnlyButton4.DrawLines = false;
            this.textOnlyButton4.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textOnlyButton4.ForeColor = System.Drawing.Color.Gray;
            this.textOnlyButton4.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(229)))));
            this.textOnlyButton4.Location = new System.Drawing.Point(394, 22);
            this.textOnlyButton4.Name = "textOnlyButton4";
            this.textOnlyButton4.SelectedTab = false;
            this.textOnlyButton4.Size = new System.Drawing.Size(142, 31);
            this.textOnlyButton4.TabIndex = 5;
            this.textOnlyButton4.Text = "Concurrent Sessions";
            // 
            // MonitoringArea
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.textOnlyButton4);
            this.Controls.Add(this.textOnlyButton1);
            this.Controls.Add(this.textOnlyButton2);
            this.Controls.Add(this.textOnlyButton3);
            this.Controls.Add(this.panel);
            this.DoubleBuffered = true;
            this.flowHelpProvider.SetHelpKeyword(this, "flow-studio/monitoring");
            this.Name = "MonitoringArea";
            this.flowHelpProvider.SetShowHelp(this, true);
            this.Size = new System.Drawing.Size(616, 270);
            this.ResumeLayout(false);

        }
    }
}
