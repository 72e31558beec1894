using System.Threading.Tasks;
using System.Windows.Forms;

namespace Elberix.Flow.Studio.Common
{
    /// <summary>
    /// Runs work while the window it belongs to shows that it is busy.
    /// </summary>
    public interface IProgressService
    {
        /// <summary>
        /// The control the progress is shown on; work that must touch the UI is invoked on it.
        /// </summary>
        Control Executer { get; }

        Task ExecuteWithProgress(Task task);

        Task<T> ExecuteWithProgress<T>(Task<T> task);

        void ShowProgress();

        void HideProgress();
    }
}
