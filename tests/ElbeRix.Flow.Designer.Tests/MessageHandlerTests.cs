/*
 * Checks that MessageHandler passes each published message to every subscribed listener until it
 * is unsubscribed. Recorder logs each call as the object and the change type joined by a space, so
 * a list of those strings shows both which messages a listener got and their order.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Designer.MessagePassing;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    public class MessageHandlerTests
    {
        [Fact]
        public void MessageReachesEverySubscriberUntilItUnsubscribes()
        {
            var handler = new MessageHandler<string>();
            var first = new Recorder();
            var second = new Recorder();
            handler.Subscribe(first);
            handler.Subscribe(second);

            handler.Publish(new Message<string>("created", MessageChangeType.Create));
            handler.Unsubscribe(first);
            handler.Publish(new Message<string>("deleted", MessageChangeType.Delete));

            Assert.Equal(new[] { "created Create" }, first.Received);
            Assert.Equal(new[] { "created Create", "deleted Delete" }, second.Received);
        }

        [Fact]
        public void UnsubscribeRemovesOneRegistrationOnly()
        {
            var handler = new MessageHandler<string>();
            var twice = new Recorder();
            handler.Subscribe(twice);
            handler.Subscribe(twice);

            // Subscribed twice and unsubscribed once: exactly one entry after the publish shows
            // one registration is left, since two entries would mean both remained and none would
            // mean both were removed.
            handler.Unsubscribe(twice);
            handler.Publish(new Message<string>("x", MessageChangeType.Change));

            Assert.Equal(new[] { "x Change" }, twice.Received);
        }

        private sealed class Recorder : IMessageListener<string>
        {
            public List<string> Received { get; } = new List<string>();

            public void MessageReceived(string messageObject, MessageChangeType messageChangeType)
            {
                this.Received.Add(messageObject + " " + messageChangeType);
            }
        }
    }
}
