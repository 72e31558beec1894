/*
 * Three availability levels; Public comes first, so it is the value 0 and the enum's default.
 */
namespace ElbeRix.Flow.Designer.Model.ApplicationMetaDataListValues
{
    public enum FlowHomeAvailabilityLevel
    {
        Public,
        Restricted,
        Private
    }
}
