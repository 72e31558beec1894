using System;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Communication.DC.Extensions
{

    public static partial class SharedFlowServerObjectVersionExtensions
    {
        /// <summary>
        /// The check-in time in the local time zone.
        /// </summary>
        public static DateTime CheckInTimeLocal(this SharedFlowServerObjectVersion version)
        {
            return DateTime.SpecifyKind(version.CheckInTime, DateTimeKind.Utc).ToLocalTime();
        }
    }
}
