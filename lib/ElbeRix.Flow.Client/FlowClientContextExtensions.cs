namespace ElbeRix.Flow.Client
{
    public static partial class FlowClientContextExtensions
    {
        /// <summary>
        /// Packs the value to text through a packing context of the client: the form runtime data
        /// (a compiled workflow, its connector tasks) is stored in and read back from.
        /// </summary>
        public static string PackAndWrite(this FlowClientContext context, object value)
        {
            return context.CreatePackingContext().PackAndWrite(value);
        }
    }
}
