using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Controls.Wizard
{
    /// <summary>
    /// One page of a Wizard: the control it shows, whether the user may go on, and the work done
    /// on going on, which gives the next page.
    /// </summary>
    public interface IWizardStep
    {
        Control Control { get; }

        string Title { get; }

        /// <summary>
        /// Whether the page holds what it needs for Next (or Finish on the last page).
        /// </summary>
        bool CanGoNext { get; }

        /// <summary>
        /// The last page shows Finish instead of Next.
        /// </summary>
        bool IsLast { get; }

        event EventHandler CanGoNextChanged;

        /// <summary>
        /// Does the page's work and gives the page that follows; null when the wizard is done.
        /// </summary>
        Task<IWizardStep> Next();
    }
}
