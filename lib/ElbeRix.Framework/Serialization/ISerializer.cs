using System.IO;

namespace ElbeRix.Framework.Serialization
{
    /// <summary>
    /// Turns objects into text and back.
    /// </summary>
    public interface ISerializer
    {
        string Serialize(object value);

        void Serialize(object value, Stream target);

        T Deserialize<T>(string text);

        T Deserialize<T>(TextReader reader);

        T Deserialize<T>(Stream source);
    }
}
