namespace Engine.Scripting2.Runtime.Table
{
    /// <summary>
    /// Represents an environment which always yields <see cref="Value.Null"/>
    /// values, no matter what the provided name is.
    /// </summary>
    internal class AllNullEnvironment : IEnvironment<Value>
    {
        /// <summary>
        /// Private so that Instance is the only instance.
        /// </summary>
        private AllNullEnvironment() { }

        /// <summary>
        /// Gets the singleton instance of the <see cref="AllNullEnvironment"/>
        /// class.
        /// </summary>
        public static AllNullEnvironment Instance { get; } = new AllNullEnvironment();

        /// <summary>
        /// Returns Null for every name, including names never declared, so a lookup never fails.
        /// </summary>
        public Maybe<Value> Get(string name)
        {
            return Value.Null;
        }

        /// <summary>
        /// Reports no names even though every lookup succeeds, so enumerating known names yields
        /// nothing.
        /// </summary>
        public IEnumerable<string> KnownNames()
        {
            return Enumerable.Empty<string>();
        }
    }
}
