/*
 * Kinds of canvas items, covering the step items as well as the sequence and data arrows. Members
 * take implicit values by position, so inserting or reordering a member shifts the numbers of
 * every member after it.
 */
namespace ElbeRix.Flow.Designer.Data
{
    public enum ItemType
    {
        AssertTaskItem,
        DataArrow,
        DecisionTaskItem,
        AssignmentItem,
        InitialStepItem,
        MachineTaskItem,
        EventItem,
        RestCallItem,
        SequenceArrow,
        UserTaskItem,
        LogPointItem,
        ModuleItem,
        TableItem,
        TagItem,
        VoiceTaskItem,
        EndItem,
        ScriptTaskItem,
        SubworkflowItem,
        CheckpointItem,
        JoinTaskItem,
        IncludedWorkflowItem,
        SuitcaseItem,
        SplitTaskItem,
        LinkedworkflowItem,
    }
}
