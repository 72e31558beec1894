namespace ElbeRix.Flow.Engine.Model.Variables
{
    public static partial class WorkflowVariableExtensions
    {
        /// <summary>
        /// The variable as the given kind; it must be one.
        /// </summary>
        public static T As<T>(this WorkflowVariable variable) where T : WorkflowVariable => (T)variable;

        /// <summary>
        /// The variable as a simple variable; it must be one.
        /// </summary>
        public static SimpleVariable AsSimple(this WorkflowVariable variable) => (SimpleVariable)variable;

        /// <summary>
        /// The same variable as one that may also hold no value: numbers and date-times become
        /// their nullable types; other variables can already be empty and are given back as they are.
        /// </summary>
        public static WorkflowVariable MakeNullable(this WorkflowVariable variable)
        {
            if (variable is SimpleVariable simple)
            {
                switch (simple.SimpleType)
                {
                    case SimpleType.Number:
                        return new SimpleVariable(simple.Name, SimpleType.NullableNumber, simple.IsReadOnly) { IsSystemVariable = simple.IsSystemVariable };
                    case SimpleType.DateTime:
                        return new SimpleVariable(simple.Name, SimpleType.NullableDateTime, simple.IsReadOnly) { IsSystemVariable = simple.IsSystemVariable };
                }
            }
            return variable;
        }
    }
}
