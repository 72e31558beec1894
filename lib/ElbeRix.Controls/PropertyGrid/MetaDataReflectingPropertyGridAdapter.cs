using System;
using System.Linq;
using System.Reflection;
using ElbeRix.Framework;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// The adapter of a workflow's metadata: properties marked for another workflow type
    /// ([FilterByWorkflowType]) and properties without a value ([FilterWhenNoValue]) are left out,
    /// and with extended write access the [SpecialEditor] properties can be edited even where
    /// they are marked read-only.
    /// </summary>
    public class MetaDataReflectingPropertyGridAdapter : ReflectingPropertyGridAdapter
    {
        private readonly bool extendedWriteAccess;
        private readonly string workflowType;

        public MetaDataReflectingPropertyGridAdapter(object metaData, bool extendedWriteAccess, string workflowType)
            : base(metaData)
        {
            this.extendedWriteAccess = extendedWriteAccess;
            this.workflowType = workflowType;
        }

        protected override bool IsShown(PropertyInfo property)
        {
            var types = property.GetCustomAttributes<FilterByWorkflowTypeAttribute>(true).ToList();
            if (types.Count > 0 && !types.Any(t => string.Equals(t.WorkflowType, workflowType, StringComparison.OrdinalIgnoreCase)))
                return false;

            var whenNoValue = property.GetCustomAttribute<FilterWhenNoValueAttribute>(true);
            if (whenNoValue != null)
            {
                var source = string.IsNullOrEmpty(whenNoValue.PropertyName)
                    ? property
                    : Target.GetType().GetProperty(whenNoValue.PropertyName) ?? property;
                var value = source.GetValue(Target);
                if (value == null || value is string text && text.Length == 0)
                    return false;
            }

            return true;
        }

        protected override bool IsEditable(PropertyInfo property)
        {
            if (extendedWriteAccess && property.GetCustomAttribute<SpecialEditorAttribute>(true) != null)
                return true;
            return base.IsEditable(property);
        }
    }
}
