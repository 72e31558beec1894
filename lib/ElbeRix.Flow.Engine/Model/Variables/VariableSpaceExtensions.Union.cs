namespace ElbeRix.Flow.Engine.Model.Variables
{
    public static partial class VariableSpaceExtensions
    {
        /// <summary>
        /// Both spaces as one; where both hold a name, the first space's variable is used.
        /// </summary>
        public static IVariableSpace Union(this IVariableSpace variableSpace, IVariableSpace other)
        {
            return new ChainedVariableSpace(variableSpace, other);
        }
    }
}
