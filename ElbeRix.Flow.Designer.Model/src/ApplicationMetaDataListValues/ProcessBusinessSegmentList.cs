/*
 * Lists the segment choices with 'Not selected' first, then the twelve segments in alphabetical
 * order; each entry's text equals a Consts value.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Model.ApplicationMetaDataListValues
{
        public static class ProcessBusinessSegmentList
        {
        public static List<string> ProcessBusinessSegment = new List<string>{ "Not selected", "Administration", "Engineering", "Finance", "Healthcare", "Logistics", "Maintenance", "Manufacturing", "Other", "Project", "Purchasing", "Sales", "Service" };
    }
}
