namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A checklist item; it is completed once its subworkflow has run.
    /// </summary>
    public class CheckListSubTaskErrand : Errand
    {
        public CheckListSubTaskErrand(CheckListSubTask parentSubTask) : base(parentSubTask)
        {
        }

        public bool IsCompleted { get; set; }
    }
}
