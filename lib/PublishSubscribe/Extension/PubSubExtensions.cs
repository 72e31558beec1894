using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace PublishSubscribe.Extension
{
    /// <summary>
    /// A process-wide message hub: any object subscribes to a message type and any object
    /// publishes; every handler whose message type the published type is assignable to is called,
    /// in the order of subscription. A subscriber that is a component (a form or control) is
    /// dropped when it is disposed.
    /// </summary>
    public static partial class PubSubExtensions
    {
        private static readonly object Gate = new object();
        private static readonly List<Subscription> Subscriptions = new List<Subscription>();

        public static void Subscribe<T>(this object subscriber, Action<T> handler)
        {
            Add(subscriber, typeof(T), data =>
            {
                handler((T)data);
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// The same as subscriber.Subscribe(handler); the receiver only starts the call.
        /// </summary>
        public static void Subscribe<T>(this object obj, object subscriber, Action<T> handler)
        {
            subscriber.Subscribe(handler);
        }

        public static void SubscribeTask<T>(this object subscriber, Func<T, Task> handler)
        {
            Add(subscriber, typeof(T), data => handler((T)data));
        }

        /// <summary>
        /// Calls the handlers one after the other without waiting for the tasks of asynchronous
        /// ones.
        /// </summary>
        public static void Publish<T>(this object sender, T data)
        {
            foreach (var handler in HandlersFor(typeof(T)))
                handler(data);
        }

        /// <summary>
        /// Calls the handlers one after the other, each asynchronous one awaited before the next.
        /// </summary>
        public static async Task PublishAsync<T>(this object sender, T data)
        {
            foreach (var handler in HandlersFor(typeof(T)))
                await handler(data);
        }

        private static void Add(object subscriber, Type messageType, Func<object, Task> handler)
        {
            lock (Gate)
            {
                Subscriptions.Add(new Subscription(subscriber, messageType, handler));
            }
            if (subscriber is IComponent component)
                component.Disposed += (s, e) => Remove(subscriber);
        }

        private static void Remove(object subscriber)
        {
            lock (Gate)
            {
                Subscriptions.RemoveAll(s => ReferenceEquals(s.Subscriber, subscriber));
            }
        }

        private static List<Func<object, Task>> HandlersFor(Type messageType)
        {
            lock (Gate)
            {
                return Subscriptions
                    .Where(s => s.MessageType.IsAssignableFrom(messageType))
                    .Select(s => s.Handler)
                    .ToList();
            }
        }

        private sealed class Subscription
        {
            public Subscription(object subscriber, Type messageType, Func<object, Task> handler)
            {
                Subscriber = subscriber;
                MessageType = messageType;
                Handler = handler;
            }

            public object Subscriber { get; }

            public Type MessageType { get; }

            public Func<object, Task> Handler { get; }
        }
    }
}
