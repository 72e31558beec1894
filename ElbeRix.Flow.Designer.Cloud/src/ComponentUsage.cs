/*
 * One use of a component by id, with the parameter type offered to it and the result type required
 * from it. Usages flagged UsedIndirectly are skipped by ComponentValidator and by Save's branch
 * update.
 */
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class ComponentUsage
    {
        public ComponentUsage(Guid componentId, string offeredParameterType, string requiredResultType, bool usedIndirectly)
        {
            ComponentId = componentId;
            OfferedParameterType = offeredParameterType;
            RequiredResultType = requiredResultType;
            UsedIndirectly = usedIndirectly;
        }

        public Guid ComponentId { get; }
        public string OfferedParameterType { get; }
        public string RequiredResultType { get; }
        public bool UsedIndirectly { get; }
    }
}
