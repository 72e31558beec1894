namespace ElbeRix.Flow.Designer.MessagePassing
{
    /// <summary>
    /// Interface for message listener
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IMessageListener<T> where T : class
    {
        /// <summary>
        /// Call method when message object is created,changed or when message was delted.
        /// </summary>  
        /// <param name="messageObject"></param>
        /// <param name="messageChangeType"></param>
        void MessageReceived(T messageObject, MessageChangeType messageChangeType);
    }
}
