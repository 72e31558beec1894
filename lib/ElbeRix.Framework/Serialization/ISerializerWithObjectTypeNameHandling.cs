namespace ElbeRix.Framework.Serialization
{
    /// <summary>
    /// A serializer that writes each object's type name into the text, so values typed as a base
    /// class or interface come back as their own type.
    /// </summary>
    public interface ISerializerWithObjectTypeNameHandling : ISerializer
    {
    }
}
