/*
 * Groups server version prerequisites with a list of dependency identifiers; both properties stay
 * null until set.
 */
namespace ElbeRix.Flow.Designer.Presenter.Helpers
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

    #endregion

    public class DependencyCollection
    {
        #region Public Properties

        public SharedFlowServerVersionPrerequisites Prerequisites { get; set; }

        public List<Guid> Dependencies { get; set; }

        #endregion
    }
}
