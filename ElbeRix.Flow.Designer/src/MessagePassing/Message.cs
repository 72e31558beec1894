/*
 * Immutable pair of a payload and its change type, set once in the constructor and unpacked by the
 * handler when publishing.
 */
namespace ElbeRix.Flow.Designer.MessagePassing
{
   public class Message<T> : IMessage<T>
   {
      public T MessageObject { get; }
      public MessageChangeType MessageChangeType { get; }

      public Message(T messageObject, MessageChangeType messageChangeType)
      {
         MessageObject = messageObject;
         MessageChangeType = messageChangeType;
      }
   }
}
