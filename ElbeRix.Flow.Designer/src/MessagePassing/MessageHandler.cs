/*
 * Keeps a thread-safe bag of listeners and hands each published message's payload and change type
 * to every listener in it, in no defined order; subscribing the same listener twice makes it
 * receive each message twice.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.MessagePassing
{
   public class MessageHandler<T> : IMessageHandler<T> where T : class
   {
      private readonly ConcurrentBag<IMessageListener<T>> listeners = new ConcurrentBag<IMessageListener<T>>();

      public void Publish(IMessage<T> message)
      {
         foreach (IMessageListener<T> listener in listeners)
         {
            listener.MessageReceived(message.MessageObject, message.MessageChangeType);
         }
      }

      public void Subscribe(IMessageListener<T> listener)
      {
         listeners.Add(listener);
      }

      /// <summary>
      /// Drains the whole bag, drops only the first entry that is the same instance (Equals is not
      /// used), then puts the rest back, so a listener subscribed twice needs two calls to be fully
      /// removed.
      /// </summary>
      public void Unsubscribe(IMessageListener<T> listener)
      {
         var remaining = new List<IMessageListener<T>>();
         bool removed = false;
         IMessageListener<T> taken;
         while (listeners.TryTake(out taken))
         {
            if (!removed && ReferenceEquals(taken, listener))
            {
               removed = true;
               continue;
            }
            remaining.Add(taken);
         }
         foreach (IMessageListener<T> item in remaining)
         {
            listeners.Add(item);
         }
      }
   }

}
