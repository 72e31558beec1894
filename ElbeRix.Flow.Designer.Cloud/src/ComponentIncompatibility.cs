/*
 * Reports one failed type check found by ComponentValidator: the consuming and consumed component
 * names and whether the input or the output side did not match.
 */
namespace ElbeRix.Flow.Designer.Cloud
{
    public class ComponentIncompatibility
    {
        public ComponentIncompatibility(string consumingComponentName, string consumedComponentName, IncompabilityEnd end)
        {
            ConsumingComponentName = consumingComponentName;
            ConsumedComponentName = consumedComponentName;
            End = end;
        }

        public string ConsumingComponentName { get; }
        public string ConsumedComponentName { get; }
        public IncompabilityEnd End { get; }
    }
}
