using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Communication.DC.Extensions
{

    public static partial class SharedFlowServerObjectVersionExtensions
    {
        /// <summary>
        /// True once the version has been checked in (and possibly published).
        /// </summary>
        public static bool IsCommitted(this SharedFlowServerObjectVersion version)
        {
            return version.State == ServerObjectVersionState.Committed
                || version.State == ServerObjectVersionState.CommittedAndPublished
                || version.State == ServerObjectVersionState.Published;
        }
    }
}
