/*
 * Turns workflow variables into a compact XML text and reads that text back into variables. Create
 * puts one element per variable under a "Variables" root, and Parse reads each child of that root.
 * ToElement and FromElement call themselves for the members of tables and records, so nesting of
 * any depth survives the round trip. Only simple variables carry a type and a read-only flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Engine.Scripting
{
    /// <summary>
    /// Writes a list of workflow variables (a workflow's start parameters or outputs) as an XML
    /// schema, and reads it back: simple variables with their type, records and tables with
    /// their members.
    /// </summary>
    public static class VariableSchema
    {
        public static string Create(IEnumerable<WorkflowVariable> variables)
        {
            // A null list is treated as empty and gives "<Variables />". DisableFormatting keeps
            // the whole schema on one line.
            return new XElement("Variables", (variables ?? Enumerable.Empty<WorkflowVariable>()).Select(ToElement)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The variables the schema describes; none for an empty text.
        /// </summary>
        public static IEnumerable<WorkflowVariable> Parse(string schema)
        {
            if (string.IsNullOrWhiteSpace(schema))
            {
                return new List<WorkflowVariable>();
            }

            // ToList reads every element at once, so a bad schema throws here rather than later
            // during enumeration.
            return XElement.Parse(schema).Elements().Select(FromElement).ToList();
        }

        private static XElement ToElement(WorkflowVariable variable)
        {
            switch (variable)
            {
                case SimpleVariable simple:
                    // XAttribute writes the bool as "true" or "false", which the cast in
                    // FromElement reads back.
                    return new XElement("Simple", new XAttribute("Name", simple.Name), new XAttribute("Type", simple.SimpleType), new XAttribute("ReadOnly", simple.IsReadOnly));
                // Cases are tested in order, so a variable that is both a TableVariable and a
                // RecordVariable is written as a Table.
                case TableVariable table:
                    return new XElement("Table", new XAttribute("Name", table.Name), table.Members.Values.Select(ToElement));
                case RecordVariable record:
                    return new XElement("Record", new XAttribute("Name", record.Name), record.Members.Values.Select(ToElement));
                default:
                    throw new NotSupportedException("A variable of kind " + variable.GetType().Name + " has no schema form.");
            }
        }

        private static WorkflowVariable FromElement(XElement element)
        {
            var name = (string)element.Attribute("Name");
            switch (element.Name.LocalName)
            {
                case "Simple":
                    // A missing ReadOnly attribute reads as true. A missing Type, or a type name
                    // that is not in SimpleType, makes Enum.Parse throw.
                    return new SimpleVariable(name, (SimpleType)Enum.Parse(typeof(SimpleType), (string)element.Attribute("Type")), (bool?)element.Attribute("ReadOnly") ?? true);
                case "Table":
                    // Each child element becomes a member, read by the same method, so a table may
                    // hold records and further tables.
                    return new TableVariable(name, element.Elements().Select(FromElement).ToList());
                case "Record":
                    return new RecordVariable(name, element.Elements().Select(FromElement).ToList());
                default:
                    throw new FormatException("Unknown variable kind in schema: " + element.Name.LocalName);
            }
        }
    }
}
