using System;

namespace ElbeRix.Flow.Designer.DebugClient.Exceptions
{
    /// <summary>
    /// Thrown when a user step holds an item for which the debug client has no tester control.
    /// </summary>
    public class BinderNotFoundException : Exception
    {
        public BinderNotFoundException(object item)
            : base("No tester control binds items of type " + item?.GetType().Name + ".")
        {
            Item = item;
        }

        public object Item { get; }
    }
}
