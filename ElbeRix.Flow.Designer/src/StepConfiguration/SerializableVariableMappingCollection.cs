/*
 * Converts a VariableMappingCollection to and from an array of plain SerializableVariableMapping
 * objects, so that it can be written through ISerializable and also through XML serialization.
 * Both paths go through the __Mappings property. GetObjectData reads it, the deserialization
 * constructor assigns it, and the XML serializer uses its public getter and setter, while
 * XmlIgnore keeps the wrapped collection itself out of the XML. ToSerializable and
 * FromSerializable copy the same four fields and recurse through Childs, so nested mappings
 * survive a round trip. An empty collection is written as null and read back as a new empty
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using System.Xml.Serialization;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    /// <summary>
    /// Wrapper for <see cref="VariableMappingCollection"/> that makes it serializable by the workflow serializer.
    /// </summary>
    [Serializable]
    public class SerializableVariableMappingCollection : ISerializable
    {
        /// <summary>
        /// Every constructor and the __Mappings setter assign a non-null collection here, so the
        /// getter below never returns null.
        /// </summary>
        private VariableMappingCollection collection;

        [XmlIgnore]
        public VariableMappingCollection VariableMappingCollection
        {
            get { return collection; }
        }

        public SerializableVariableMappingCollection(VariableMappingCollection collection)
        {
            // Rejecting null keeps the field non-null, which the getter and the __Mappings getter
            // rely on.
            if (collection == null)
                throw new ArgumentNullException("collection");

            this.collection = collection;
        }

        public SerializableVariableMappingCollection()
        {
            this.collection = new VariableMappingCollection();
        }


        public SerializableVariableMapping[] __Mappings
        {
            get
            {
                // A null or empty collection is written as null rather than an empty array; the
                // setter turns null back into an empty collection, so emptiness survives a round
                // trip.
                if (this.collection != null && this.collection.Any())
                    return this.collection.Select(m => ToSerializable(m)).ToArray();

                return null;
            }
            set
            {
                // The collection is replaced as a whole rather than merged, so any mappings held
                // before the assignment are discarded.
                this.collection = value != null ? new VariableMappingCollection(value.Select(m => FromSerializable(m))) : new VariableMappingCollection();
            }
        }


        /// <summary>
        /// Recurses into Childs; a null Childs list is written as null, matching what
        /// FromSerializable reads back.
        /// </summary>
        private static SerializableVariableMapping ToSerializable(VariableMapping mapping)
        {
            return new SerializableVariableMapping
            {
                Mapping = mapping.MappingExpression,
                VariableName = mapping.VariableName,
                VariableType = mapping.VariableType,
                Childs = mapping.Childs?.Select(m => ToSerializable(m)).ToList(),
            };
        }

        /// <summary>
        /// Mirror of ToSerializable: a null Childs stays null rather than becoming an empty list,
        /// so the shape of nested mappings is kept exactly.
        /// </summary>
        private static VariableMapping FromSerializable(SerializableVariableMapping serializable)
        {
            return new VariableMapping
            {
                MappingExpression = serializable.Mapping,
                VariableName = serializable.VariableName,
                VariableType = serializable.VariableType,
                Childs = serializable.Childs?.Select(m => FromSerializable(m)).ToList()
            };
        }

        /// <summary>
        /// Plain holder with public settable properties and an implicit parameterless constructor,
        /// the form the XML serializer needs to rebuild it.
        /// </summary>
        [Serializable]
        public class SerializableVariableMapping
        {
            public string Mapping { get; set; }
            public string VariableName { get; set; }
            public WorkflowVariable.VariableType VariableType { get; set; }
            public List<SerializableVariableMapping> Childs { get; set; }
        }

        // The special constructor is needed for deserialization.
        protected SerializableVariableMappingCollection(SerializationInfo info, StreamingContext context)
        {
            // The key must match the "__Mappings" key written in GetObjectData, and assigning
            // through the property rebuilds the wrapped collection.
            this.__Mappings = (SerializableVariableMapping[])info.GetValue("__Mappings", typeof(SerializableVariableMapping[]));
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("__Mappings", this.__Mappings);
        }
    }
}
