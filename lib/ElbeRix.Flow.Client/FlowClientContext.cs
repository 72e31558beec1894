using System.Globalization;
using ElbeRix.Flow.Engine;
using ElbeRix.Framework.Serialization;

namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// What kind of client this is, and the formatting and packing services its runs use.
    /// </summary>
    public class FlowClientContext : IPackingKit
    {
        public FlowClientContext(ClientType clientType, Formatter formatter, Writer writer, IUnpackingTypeResolver typeResolver)
        {
            ClientType = clientType;
            Formatter = formatter;
            Writer = writer;
            TypeResolver = typeResolver;
        }

        /// <summary>
        /// The designer's context: current culture, JSON writer, types resolved from the loaded assemblies.
        /// </summary>
        public static FlowClientContext ForDesigner()
        {
            return new FlowClientContext(ClientType.Designer, new Formatter(CultureInfo.CurrentCulture),
                new Writer(new ElbeRix.Framework.Json.JsonDotNetSerializer()), new LoadedAssembliesTypeResolver());
        }

        public ClientType ClientType { get; }

        public Formatter Formatter { get; }

        public Writer Writer { get; }

        public IUnpackingTypeResolver TypeResolver { get; }

        /// <summary>
        /// A new packing context that packs with type names and unpacks through the type resolver.
        /// </summary>
        public PackingContext CreatePackingContext()
        {
            return new PackingContext(new PackingSerializer(TypeResolver));
        }
    }
}
