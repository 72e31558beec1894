using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Designer.Util
{
    /// <summary>
    /// The designer's stored form of a <see cref="VariableUsage"/>: a variable or a member path inside
    /// it ("order.customer.id") with the expected kind of value, kept in settable properties so that
    /// step settings holding it can be saved and copied.
    /// </summary>
    [Serializable]
    public class DesignerVariableUsage
    {
        public DesignerVariableUsage()
        {
            Path = new List<string>();
        }

        public DesignerVariableUsage(VariableUsage usage)
        {
            ExpectedType = usage.ExpectedType;
            Path = usage.Path.ToList();
        }

        public WorkflowVariable.VariableType ExpectedType { get; set; }

        public List<string> Path { get; set; }

        public string RootName => Path[0];

        public VariableUsage ToVariableUsage() => new VariableUsage(ExpectedType, Path);

        public VariableUsage VariableUsage => ToVariableUsage();

        public static implicit operator DesignerVariableUsage(VariableUsage usage) => usage == null ? null : new DesignerVariableUsage(usage);

        public static implicit operator VariableUsage(DesignerVariableUsage usage) => usage?.ToVariableUsage();

        public override string ToString() => string.Join(".", Path);

        public override bool Equals(object obj) => obj is DesignerVariableUsage other && other.ToString() == ToString() && other.ExpectedType == ExpectedType;

        public override int GetHashCode() => ToString().GetHashCode();
    }
}
