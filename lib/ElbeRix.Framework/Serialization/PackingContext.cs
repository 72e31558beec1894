using System;
using System.Collections.Generic;
using System.IO;

namespace ElbeRix.Framework.Serialization
{
    /// <summary>
    /// A stack of services by type for one packing run; the last pushed service of a type wins.
    /// Values are packed to text and unpacked from it with the kit's serializer.
    /// </summary>
    public class PackingContext
    {
        private readonly Dictionary<Type, Stack<object>> services = new Dictionary<Type, Stack<object>>();
        private readonly ISerializer serializer;

        public PackingContext(ISerializer serializer)
        {
            this.serializer = serializer;
        }

        /// <summary>
        /// Packs the value and writes it as text.
        /// </summary>
        public string PackAndWrite(object value)
        {
            return serializer.Serialize(value);
        }

        /// <summary>
        /// Reads packed text and unpacks it into a T.
        /// </summary>
        public T ReadAndUnpack<T>(TextReader reader)
        {
            return serializer.Deserialize<T>(reader);
        }

        public void Push<T>(T service)
        {
            if (!services.TryGetValue(typeof(T), out var stack))
                services[typeof(T)] = stack = new Stack<object>();
            stack.Push(service);
        }

        public T Pop<T>()
        {
            return (T)services[typeof(T)].Pop();
        }

        public T Get<T>()
        {
            if (services.TryGetValue(typeof(T), out var stack) && stack.Count > 0)
                return (T)stack.Peek();
            throw new InvalidOperationException("No " + typeof(T).Name + " in the packing context.");
        }

        public bool TryGet<T>(out T service)
        {
            if (services.TryGetValue(typeof(T), out var stack) && stack.Count > 0)
            {
                service = (T)stack.Peek();
                return true;
            }
            service = default(T);
            return false;
        }
    }
}
