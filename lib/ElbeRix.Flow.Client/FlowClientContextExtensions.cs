namespace ElbeRix.Flow.Client
{
    public static partial class FlowClientContextExtensions
    {
        /// <summary>
        /// Writes the value to text with the client's writer: the form runtime data (a compiled
        /// workflow, its connector tasks) is stored in and read back from.
        /// </summary>
        public static string PackAndWrite(this FlowClientContext context, object value)
        {
            return context.Writer.Write(value);
        }
    }
}
