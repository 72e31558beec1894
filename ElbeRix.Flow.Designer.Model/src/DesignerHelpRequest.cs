namespace ElbeRix.Flow.Designer.Model
{
  using System;

  using ElbeRix.Flow.Communication;
  using ElbeRix.Flow.Communication.DC.Administration;
  using ElbeRix.Framework;

  /// <summary>
  /// Help request as shown in the designer; the status is held as display text.
  /// </summary>
  public class DesignerHelpRequest
  {
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the login.
    /// </summary>
    /// <value>
    /// The login.
    /// </value>
    public string Login { get; set; }

    /// <summary>
    /// Gets or sets the id of the execution.
    /// </summary>
    /// <value>
    /// The id of the execution.
    /// </value>
    [FriendlyName("Execution ID")]
    public Guid ExecutionIdentity { get; set; }

    /// <summary>
    /// Gets or sets the identifier of the workflow in which help was requested.
    /// </summary>
    /// <value>
    /// The id of the workflow
    /// </value>
    public Guid Workflow { get; set; }

    /// <summary>
    /// Gets or sets the name of the workflow in which help was requested.
    /// </summary>
    /// <value>
    /// The name of the workflow.
    /// </value>
    [FriendlyName("Workflow name")]
    public string WorkflowName { get; set; }
    
    /// <summary>
    /// Gets or sets the identifier of the version in which help was requested.
    /// </summary>
    /// <value>
    /// The version's identifier
    /// </value>
    [FriendlyName("Workflow version")]
    public Guid WorkflowVersion { get; set; }

    /// <summary>
    /// Gets or sets process identity.
    /// </summary>
    /// <value>
    /// The process identity.
    /// </value>
    [FriendlyName("Process ID")]
    public Guid ProcessIdentity { get; set; }

    /// <summary>
    /// Gets or sets the handover id. This can be helpful, if the handover contains information, that is
    /// needed for the administrator and is not included in the process/execution data. All information for
    /// the handover is stored on the session at the time of the help request in {top of session} * {handover data}.
    /// </summary>
    /// <value>
    /// The handover id.
    /// </value>
    [FriendlyName("Handover ID")]
    public Guid HandoverIdentity { get; set; }

    /// <summary>
    /// Gets or sets the TimeStamp of the Help Request.
    /// </summary>
    /// <value>
    /// The time stamp of the help request.
    /// </value>
    [FriendlyName("Time stamp")]
    public DateTime TimeStamp { get; set; }

    /// <summary>
    /// Gets or sets the comment the user committed.
    /// </summary>
    /// <value>
    /// The comment.
    /// </value>
    [FriendlyName("Request comment")]
    public string RequestComment { get; set; }

    /// <summary>
    /// Gets or sets the response comment.
    /// </summary>
    /// <value>
    /// The response comment.
    /// </value>
    [FriendlyName("Response comment")]
    public string ResponseComment { get; set; }

    /// <summary>
    /// Gets or sets the content of {top of session} * global<br/>
    /// * {process step deliverables} * {deliverable} of the failed transaction.
    /// </summary>
    /// <value>
    /// The packed content containing the {process step deliverables} of the failed transaction.
    /// </value>
    public PackedContent DeliverableExecution { get; set; }

    /// <summary>
    /// The current status of the help request.
    /// </summary>
    /// <value>The status.</value>
    public string Status { get; set; }

    /// <summary>
    /// Gets or sets the code of the language sent back with the session.
    /// </summary>
    [FriendlyName("Language code")]
    public string LanguageCode { get; set; }

    /// <summary>
    /// Gets or sets an error message.
    /// </summary>
    [FriendlyName("Error message")]
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Gets or sets the name of the station.
    /// </summary>
    [FriendlyName("Instance name")]
    public string InstanceName { get; set; }

    /// <summary>
    /// Gets or sets the name of the transaction.
    /// </summary>
    [FriendlyName("Transaction name")]
    public string TransactionName { get; set; }

    /// <summary>
    /// Converts the shared help request into a designer help request.
    /// </summary>
    /// <param name="request">The help request.</param>
    /// <returns>The designer help request.</returns>
    public static DesignerHelpRequest FromShared(SharedHelpRequest request)
    {
      // The status is turned into its display text here; any other field is copied as it is.
      return new DesignerHelpRequest
      {
        Id = request.Id,
        Login = request.Login,
        ExecutionIdentity = request.ExecutionId,
        Workflow = request.Workflow,
        WorkflowName = request.WorkflowName,
        WorkflowVersion = request.WorkflowVersion,
        ProcessIdentity = request.ProcessIdentity,
        HandoverIdentity = request.HandoverId,
        TimeStamp = request.TimeStamp,
        RequestComment = request.RequestComment,
        ResponseComment = request.ResponseComment,
        DeliverableExecution = request.DeliverableExecution,
        Status = StatusToFriendlyName(request.Status),
        LanguageCode = request.LanguageCode,
        ErrorMessage = request.ErrorMessage,
        InstanceName = request.InstanceName,
        TransactionName = request.TransactionName
      };
    }

    /// <summary>
    /// converts the designer help request into a shared help request.
    /// </summary>
    /// <returns>The shared help request.</returns>
    public SharedHelpRequest ToShared()
    {
      // The display text is mapped back to the enum; the text must exactly match one made by
      // StatusToFriendlyName.
      return new SharedHelpRequest
      {
        Id = this.Id,
        Login = this.Login,
        ExecutionId = this.ExecutionIdentity,
        Workflow = this.Workflow,
        WorkflowName = this.WorkflowName,
        WorkflowVersion = this.WorkflowVersion,
        ProcessIdentity = this.ProcessIdentity,
        HandoverId = this.HandoverIdentity,
        TimeStamp = this.TimeStamp,
        RequestComment = this.RequestComment,
        ResponseComment = this.ResponseComment,
        DeliverableExecution = this.DeliverableExecution,
        Status = FriendlyNameToStatus(this.Status),
        LanguageCode = this.LanguageCode,
        ErrorMessage = this.ErrorMessage,
        InstanceName = this.InstanceName,
        TransactionName = this.TransactionName
      };
    }

    /// <summary>
    /// Converts a status to the friendly name. Unfortunately still required
    /// because of WCF.
    /// </summary>
    /// <param name="status">The status.</param>
    /// <returns>The friendly name</returns>
    /// <exception cref="System.ArgumentOutOfRangeException">status - null</exception>
    private static string StatusToFriendlyName(SharedHelpRequestStatus status)
    {
      // Each display text must match its case in FriendlyNameToStatus exactly; changing one side
      // without the other breaks ToShared.
      switch (status)
      {
        case SharedHelpRequestStatus.New:
          return "New";

        case SharedHelpRequestStatus.InProgress:
          return "In progress";

        // The enum member is SendBack, but its text is "Sent back"; the reverse mapping relies on
        // this exact text.
        case SharedHelpRequestStatus.SendBack:
          return "Sent back";

        case SharedHelpRequestStatus.Retried:
          return "Retried";

        case SharedHelpRequestStatus.RetriedWithErrors:
          return "Retried with errors";

        case SharedHelpRequestStatus.Resolved:
          return "Resolved";

        case SharedHelpRequestStatus.CancelledByAdmin:
          return "Cancelled by administrator";

        case SharedHelpRequestStatus.CancelledByUser:
          return "Cancelled by user";

        case SharedHelpRequestStatus.ClosedSession:
          return "Session was closed";

        default:
          throw new ArgumentOutOfRangeException("status", status, null);
      }
    }

    /// <summary>
    /// Converts a name to the status.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>The help request status</returns>
    /// <exception cref="System.ArgumentOutOfRangeException">name - null</exception>
    private static SharedHelpRequestStatus FriendlyNameToStatus(string name)
    {
      // The match is exact and case-sensitive, so "new" or "In Progress" throws.
      switch (name)
      {
        case "New":
          return SharedHelpRequestStatus.New;

        case "In progress":
          return SharedHelpRequestStatus.InProgress;

        case "Sent back":
          return SharedHelpRequestStatus.SendBack;

        case "Retried":
          return SharedHelpRequestStatus.Retried;

        case "Retried with errors":
          return SharedHelpRequestStatus.RetriedWithErrors;

        case "Resolved":
          return SharedHelpRequestStatus.Resolved;

        case "Cancelled by administrator":
          return SharedHelpRequestStatus.CancelledByAdmin;

        case "Cancelled by user":
          return SharedHelpRequestStatus.CancelledByUser;

        case "Session was closed":
          return SharedHelpRequestStatus.ClosedSession;

        // A null name also reaches this case and throws.
        default:
          throw new ArgumentOutOfRangeException("name", name, null);
      }
    }
  }
}
