using System;
using ElbeRix.Flow.Engine;
using ElbeRix.Framework.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// The JSON a packing context packs values into: every object carries its full type name, and
    /// the names are resolved again through the client's unpacking type resolver. An object met
    /// again (a compiled step's workflow) is packed as a reference to its first packing.
    /// </summary>
    public class PackingSerializer : JsonDotNetSerializerWithObjectTypeNameHandling
    {
        private readonly IUnpackingTypeResolver typeResolver;

        public PackingSerializer(IUnpackingTypeResolver typeResolver)
        {
            this.typeResolver = typeResolver;
        }

        protected override JsonSerializerSettings Settings => new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            SerializationBinder = new ResolverBinder(typeResolver)
        };

        private class ResolverBinder : ISerializationBinder
        {
            private readonly IUnpackingTypeResolver typeResolver;

            public ResolverBinder(IUnpackingTypeResolver typeResolver)
            {
                this.typeResolver = typeResolver;
            }

            public Type BindToType(string assemblyName, string typeName)
            {
                return typeResolver.ResolveTypeOrNull(typeName)
                    ?? throw new JsonSerializationException("Unknown packed type '" + typeName + "'.");
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = serializedType.FullName;
            }
        }
    }
}
