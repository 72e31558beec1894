using System;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Engine.Model.Machine
{
    /// <summary>
    /// One input of a connector task: the name the task reads it under and the template that
    /// computes it from the workflow's values when the step runs.
    /// </summary>
    [Serializable]
    public class TaskParameterTemplate
    {
        public TaskParameterTemplate(string name, TemplateString template)
        {
            Name = name;
            Template = template;
        }

        public string Name { get; }

        public TemplateString Template { get; }
    }
}
