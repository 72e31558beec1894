/*
 * Hosts one IWizardStep at a time in a content panel under a title, with Back, Next/Finish and
 * Cancel buttons right-aligned below. Next awaits the step's work. A returned step is shown after
 * the current one is pushed onto a stack of previous steps, a null result raises WizardCompleted,
 * and an exception is shown in a message box while the current step stays. Back pops the stack. A
 * working flag blocks further clicks while the work runs, and every step ever shown is recorded so
 * its control can be disposed with the wizard.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Controls.Wizard
{
    /// <summary>
    /// Shows one IWizardStep at a time with Back, Next (Finish on the last step) and Cancel. Next
    /// runs the step's work; a failure is shown and the step stays. Steps passed keep their state
    /// for Back and are disposed with the wizard.
    /// </summary>
    public class Wizard : UserControl
    {
        private readonly Label titleLabel = new Label { Dock = DockStyle.Top, Height = 28, Font = new Font("Segoe UI", 11F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
        private readonly Panel contentPanel = new Panel { Dock = DockStyle.Fill };
        private readonly Panel buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 36 };
        private readonly Button backButton = new Button { Text = "< Back", Width = 80, Anchor = AnchorStyles.Top | AnchorStyles.Right };
        private readonly Button nextButton = new Button { Text = "Next >", Width = 80, Anchor = AnchorStyles.Top | AnchorStyles.Right };
        private readonly Button cancelButton = new Button { Text = "Cancel", Width = 80, Anchor = AnchorStyles.Top | AnchorStyles.Right };
        private readonly Stack<IWizardStep> previousSteps = new Stack<IWizardStep>();
        private readonly List<IWizardStep> allSteps = new List<IWizardStep>();
        private IWizardStep currentStep;
        private bool working;

        public Wizard()
        {
            buttonPanel.Controls.AddRange(new Control[] { backButton, nextButton, cancelButton });
            buttonPanel.Resize += (s, e) => LayoutButtons();
            Controls.Add(contentPanel);
            Controls.Add(buttonPanel);
            Controls.Add(titleLabel);
            backButton.Click += (s, e) => GoBack();
            nextButton.Click += async (s, e) => await GoNext();
            cancelButton.Click += (s, e) => WizardCancelled?.Invoke(this, EventArgs.Empty);
            LayoutButtons();
            UpdateButtons();
        }

        public event EventHandler WizardCancelled;

        public event EventHandler WizardCompleted;

        public void Bind(IWizardStep firstStep)
        {
            previousSteps.Clear();
            Show(firstStep);
        }

        private void Show(IWizardStep step)
        {
            // Detaches the outgoing step's handler and control so only the shown step drives the
            // buttons.
            if (currentStep != null)
            {
                currentStep.CanGoNextChanged -= CurrentStep_CanGoNextChanged;
                contentPanel.Controls.Remove(currentStep.Control);
            }
            currentStep = step;
            // Each step is recorded once, even when it is reached again by Back.
            if (!allSteps.Contains(step))
                allSteps.Add(step);
            step.Control.Dock = DockStyle.Fill;
            contentPanel.Controls.Add(step.Control);
            titleLabel.Text = step.Title;
            step.CanGoNextChanged += CurrentStep_CanGoNextChanged;
            UpdateButtons();
        }

        private void CurrentStep_CanGoNextChanged(object sender, EventArgs e) => UpdateButtons();

        private void GoBack()
        {
            if (working || previousSteps.Count == 0)
                return;
            // The step left by Back is not pushed anywhere; its control is only kept for disposal.
            Show(previousSteps.Pop());
        }

        private async System.Threading.Tasks.Task GoNext()
        {
            if (working || currentStep == null || !currentStep.CanGoNext)
                return;
            // Set before the await so clicks made during the step's work are ignored and the
            // buttons are disabled.
            working = true;
            UpdateButtons();
            try
            {
                var next = await currentStep.Next();
                if (next == null)
                {
                    WizardCompleted?.Invoke(this, EventArgs.Empty);
                    return;
                }
                previousSteps.Push(currentStep);
                Show(next);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                working = false;
                // A WizardCompleted handler may have disposed the wizard, so the buttons are
                // touched only while it still exists.
                if (!IsDisposed)
                    UpdateButtons();
            }
        }

        private void UpdateButtons()
        {
            backButton.Enabled = !working && previousSteps.Count > 0;
            nextButton.Enabled = !working && currentStep != null && currentStep.CanGoNext;
            nextButton.Text = currentStep != null && currentStep.IsLast ? "Finish" : "Next >";
            cancelButton.Enabled = !working;
        }

        private void LayoutButtons()
        {
            var x = buttonPanel.ClientSize.Width;
            // Places the buttons from the right edge, each 6 pixels left of the one before: with a
            // 400-pixel panel, Cancel lands at 314, Next at 228 and Back at 142.
            foreach (var button in new[] { cancelButton, nextButton, backButton })
            {
                x -= button.Width + 6;
                button.Location = new Point(x, 6);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The shown step's control sits in contentPanel and is disposed with it; controls
                // of steps no longer shown have no parent and are disposed here.
                foreach (var step in allSteps.Where(s => s.Control.Parent == null))
                    step.Control.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
