/*
 * Lists the kinds of object the repository keeps, as held in SharedFlowServerObjectMetaData.Type.
 */
namespace ElbeRix.Flow.Communication.DC.WorkflowAdministration
{
    /// <summary>
    /// The kind of object kept in the repository.
    /// </summary>
    public enum ServerObjectType
    {
        /// <summary>
        /// Members take the implicit values 0 to 22 in the order written, so inserting or moving
        /// one renumbers every member after it.
        /// </summary>
        Workflow,
        UserWorkflow,
        MachineWorkflow,
        ReusableWorkflow,
        ReusableMachineWorkflow,
        SubWorkflow,
        GeneralSubworkflow,
        ServerWorkflow,
        ScheduledWorkflow,
        Machine,
        MachineVersion,
        MachineWorkflowType,
        WorkflowType,
        WorkflowVersion,
        Flow,
        Fragment,
        Subroutine,
        Process,
        Task,
        User,
        Variable,
        Dictionary,
        Event
    }
}
