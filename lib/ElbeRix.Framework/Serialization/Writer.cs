namespace ElbeRix.Framework.Serialization
{
    /// <summary>
    /// Writes values to text with the client's serializer.
    /// </summary>
    public class Writer
    {
        private readonly ISerializer serializer;

        public Writer(ISerializer serializer)
        {
            this.serializer = serializer;
        }

        public string Write(object value)
        {
            return serializer.Serialize(value);
        }
    }
}
