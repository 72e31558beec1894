/*
 * Declares two small enums: asset kinds and the two IncompabilityEnd values.
 */
namespace ElbeRix.Flow.Designer.Cloud.Dto
{
    public enum AssetType
    {
        Component,
        Module
    }
}

namespace ElbeRix.Flow.Designer.Cloud
{
    public enum IncompabilityEnd
    {
        Input,
        Output
    }
}
