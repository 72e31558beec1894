/*
 * Wraps a WorkflowVariableCollection so that it is serialized as a single schema string rather
 * than as the variables themselves. The __Schema property is the only serialized form. Its getter
 * builds the string with VariableSchema.Create, and its setter replaces the collection with the
 * one parsed back by VariableSchema.Parse. The ISerializable path and the XML path, where it is
 * the element "Schema", both go through it. ToRecordExpression wraps the variables in a record and
 * returns that record's type as text.
 */
using System;
using System.Runtime.Serialization;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    /// <summary>
    /// Wrapper class for <see cref="WorkflowVariableCollection"/> that makes it serializable by the workflow serializer.
    /// </summary>
    [Serializable]
    public class SerializableWorkflowVariableCollection : ISerializable
    {
        private WorkflowVariableCollection collection;

        [XmlIgnore]
        public WorkflowVariableCollection WorkflowVariableCollection
        {
            get { return collection; }
        }

        public SerializableWorkflowVariableCollection(WorkflowVariableCollection collection)
        {
            this.collection = collection ?? throw new ArgumentNullException("collection");
        }

        /// <summary>
        /// Adds to the wrapped instance in place, so the change shows in WorkflowVariableCollection
        /// and in the next __Schema read; a null argument throws when the foreach starts.
        /// </summary>
        public void AppendVariableCollection(System.Collections.Generic.IEnumerable<WorkflowVariable> appendCollection)
        {
            foreach (var var in appendCollection)
            {
                collection.Add(var);
            }
        }

        public SerializableWorkflowVariableCollection()
        {
            this.collection = new WorkflowVariableCollection();
        }

        [XmlElement("Schema")]
        public string __Schema
        {
            get { return VariableSchema.Create(collection); }
            // Assigning the schema discards the current collection, including anything added
            // through AppendVariableCollection.
            set { this.collection = new WorkflowVariableCollection(VariableSchema.Parse(value)); }
        }

        // The special constructor is needed for deserialization.
        protected SerializableWorkflowVariableCollection(SerializationInfo info, StreamingContext context)
        {
            // The key must match the "__Schema" key written in GetObjectData.
            __Schema = (string) info.GetValue("__Schema", typeof(string));
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("__Schema", __Schema);
        }

        public string ToRecordExpression()
        {
            // The record name only serves to build the record; just its type is turned into the
            // returned string.
            WorkflowVariable record = new RecordVariable("_", WorkflowVariableCollection);
            return record.ToType().ToString();
        }
    }
}
