namespace ElbeRix.Framework.Serialization
{
    /// <summary>
    /// Hands out packing contexts: the services (treasurer, kits, ...) a serializer needs while
    /// it packs or unpacks values.
    /// </summary>
    public interface IPackingKit
    {
        PackingContext CreatePackingContext();
    }
}
