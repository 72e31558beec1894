namespace ElbeRix.Flow.Engine.Model.Variables
{
    public static partial class WorkflowVariableExtensions
    {
        /// <summary>
        /// Marks the variable as a system variable and gives it back.
        /// </summary>
        public static T MakeSystemVariable<T>(this T variable) where T : WorkflowVariable
        {
            variable.IsSystemVariable = true;
            return variable;
        }
    }
}
