using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElbeRix.Flow.Engine.Model.Machine;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework.DotNet;

namespace ElbeRix.Flow.Connector.Tests
{
    /// <summary>
    /// What the host does before Execute: each parameter template is filled from the workflow's
    /// values; a template that is one whole variable passes that value on as it is.
    /// </summary>
    internal static class TaskInput
    {
        public static IReadOnlyDictionary<string, Trinket> Resolve(IEnumerable<TaskParameterTemplate> templates, TrinketDictionary values)
        {
            return templates.ToDictionary(t => t.Name, t => Resolve(t.Template, values));
        }

        private static Trinket Resolve(TemplateString template, TrinketDictionary values)
        {
            if (template.Segments.Count == 1 && template.Segments[0] is TemplateString.ExpressionSegment e
                && values.TryGetValue(e.Expression.Code.Trim(), out var whole) && !(whole is SimpleTrinket))
                return whole;
            return new StringTrinket(template.ResolveToString(values, true));
        }

        public static XElement ToElement<T>(T config)
        {
            var writer = new StringWriter();
            XmlSerializerFactory<T>.Serialize(writer, config);
            return XElement.Parse(writer.ToString());
        }
    }
}
