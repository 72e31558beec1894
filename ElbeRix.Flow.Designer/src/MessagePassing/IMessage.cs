namespace ElbeRix.Flow.Designer.MessagePassing
{
    /// <summary>
    /// Interface for messages.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IMessage<T>
    {
        /// <summary>
        /// Message change type.
        /// </summary>
        MessageChangeType MessageChangeType { get; }

        /// <summary>
        /// Message object.
        /// </summary>
        T MessageObject { get; }
    }
}
