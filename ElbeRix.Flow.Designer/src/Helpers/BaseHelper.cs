/*
 * Holds a progress service and a presenter that derived helpers reach through protected read-only
 * fields, which the constructor sets once.
 */
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Helpers
{
    public abstract class BaseHelper
    {
        protected readonly IProgressService progressService;
        protected readonly CoreOperationBasePresenter presenter;

        protected BaseHelper(IProgressService progressService, CoreOperationBasePresenter presenter)
        {
            this.progressService = progressService;
            this.presenter = presenter;
        }
    }
}
