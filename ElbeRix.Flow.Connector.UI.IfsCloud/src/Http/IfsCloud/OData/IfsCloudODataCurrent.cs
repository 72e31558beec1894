/*
 * Static variable space shared process-wide, assigned by the editor's Bind.
 */
using ElbeRix.Flow.Engine.Model.Variables;

namespace ElbeRix.Flow.Connector.UI.Http.IfsCloud.OData
{
    public class IfsCloudODataCurrent
    {
        public static IVariableSpace VariableSpace { get; set; }
    }
}
