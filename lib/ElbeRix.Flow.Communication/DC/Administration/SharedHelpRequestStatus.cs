/*
 * Names the states a help request passes through. New is the zero value, so a status never
 * assigned reads as New, and the remaining members follow in declared order.
 */
namespace ElbeRix.Flow.Communication.DC.Administration
{
    /// <summary>
    /// Where a help request stands.
    /// </summary>
    public enum SharedHelpRequestStatus
    {
        New,
        InProgress,
        SendBack,
        Retried,
        RetriedWithErrors,
        Resolved,
        CancelledByAdmin,
        CancelledByUser,
        ClosedSession,
        WaitingForAnalysis,
        AnsweredByAnalyst,
        ForwardfedToUser,
        HandedOverToUser,
        FINISHED,
        USER_CANCELED,
        COORDINATOR_REJECTED
    }
}
