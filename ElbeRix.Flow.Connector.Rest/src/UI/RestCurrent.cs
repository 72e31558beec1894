/*
 * Process-wide variable space, overwritten by each RestTaskEditor.Bind call.
 */
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Connector.UI
{
    public class RestCurrent
    {
        public static IVariableSpace VariableSpace { get; set; }
    }
}
