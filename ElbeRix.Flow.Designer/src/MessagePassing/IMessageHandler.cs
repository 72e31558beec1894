namespace ElbeRix.Flow.Designer.MessagePassing
{
    /// <summary>
    /// Interface for message handler
    /// </summary>
    /// <typeparam name="T">Message object</typeparam>
    public interface IMessageHandler<T> where T : class
    {
        /// <summary>
        /// Subscribes message listener.
        /// </summary>
        /// <param name="listener"></param>
        void Subscribe(IMessageListener<T> listener);

        /// <summary>
        /// Publish meessage.
        /// </summary>
        /// <param name="message"></param>
        void Publish(IMessage<T> message);

        /// <summary>
        /// Unsubscribes message listener.
        /// </summary>
        /// <param name="listener"></param>
        void Unsubscribe(IMessageListener<T> listener);
    }
}
