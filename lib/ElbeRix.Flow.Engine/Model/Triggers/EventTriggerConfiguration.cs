using ElbeRix.Flow.Engine.Scripting;

namespace ElbeRix.Flow.Engine.Model.Triggers
{
    /// <summary>
    /// An event step's trigger, the filter an event must pass and the variable it goes to.
    /// </summary>
    public class EventTriggerConfiguration
    {
        public EventTriggerConfiguration(string targetVariableName, FlowScriptExpression filter, TriggerConfiguration trigger)
        {
            TargetVariableName = targetVariableName;
            Filter = filter;
            Trigger = trigger;
        }

        public string TargetVariableName { get; }
        public FlowScriptExpression Filter { get; }
        public TriggerConfiguration Trigger { get; }
    }
}
