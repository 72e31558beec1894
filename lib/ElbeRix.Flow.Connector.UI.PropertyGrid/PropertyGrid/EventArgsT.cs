using System;

namespace ElbeRix.Flow.Connector.UI.PropertyGrid
{
    /// <summary>
    /// Carries one value each way: the sender fills Value, a handler may set it.
    /// </summary>
    public class EventArgsT<T> : EventArgs
    {
        public EventArgsT(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
