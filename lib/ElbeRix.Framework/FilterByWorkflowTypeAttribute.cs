using System;

namespace ElbeRix.Framework
{
    /// <summary>
    /// Shows a property only for workflows of the named type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class FilterByWorkflowTypeAttribute : Attribute
    {
        public FilterByWorkflowTypeAttribute(string workflowType)
        {
            this.WorkflowType = workflowType;
        }

        public string WorkflowType { get; }
    }
}
