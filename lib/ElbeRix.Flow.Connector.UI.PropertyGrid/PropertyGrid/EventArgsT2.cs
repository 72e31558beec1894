using System;

namespace ElbeRix.Flow.Connector.UI.PropertyGrid
{
    /// <summary>
    /// A question with an answer: the sender fills Value, a handler sets Value2.
    /// </summary>
    public class EventArgsT<T1, T2> : EventArgs
    {
        public EventArgsT(T1 value, T2 value2)
        {
            Value = value;
            Value2 = value2;
        }

        public T1 Value { get; set; }

        public T2 Value2 { get; set; }
    }
}
