using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ElbeRix.Flow.Designer.Util
{
    /// <summary>
    /// Copies a value so that later changes to the original do not reach the copy (used to keep
    /// the old value of a monitored property for undo).
    /// </summary>
    public static class DeepClone
    {
        public static T Clone<T>(T value)
        {
            if (value == null)
            {
                return value;
            }

            var type = value.GetType();
            // Value types and strings cannot be changed through another reference.
            if (type.IsValueType || value is string)
            {
                return value;
            }

            if (type.IsSerializable)
            {
                using (var stream = new MemoryStream())
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(stream, value);
                    stream.Position = 0;
                    return (T)formatter.Deserialize(stream);
                }
            }

            if (value is ICloneable cloneable)
            {
                return (T)cloneable.Clone();
            }

            // Anything else is kept by reference.
            return value;
        }
    }
}
