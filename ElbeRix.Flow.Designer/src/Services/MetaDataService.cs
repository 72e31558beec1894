/*
 * Maps a business segment name to the list of customer process names belonging to that segment.
 * Matching is an exact, case-sensitive string comparison, and "Not selected", any unknown name and
 * null each yield a new empty list.
 */
using ElbeRix.Flow.Designer.Model;
using ApplicationMetaDataListValues = ElbeRix.Flow.Designer.Model.ApplicationMetaDataListValues;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Services
{
	public static class MetaDataService
	{
        public static List<string> SelectBusinessSegmentList(string pbs)
        {
            // For example, "Finance" returns the Finance process list, while "finance" or "
            // Finance" falls through to the default case.
            switch (pbs)
            {
                case "Not selected":
                    // A fresh empty list is built on each call, so a caller can add to it without
                    // affecting any other caller.
                    return new List<string>();
                case "Administration":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessAdministration;
                case "Engineering":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessEngineering;
                case "Finance":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessFinance;
                case "Healthcare":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessHealthcare;
                case "Logistics":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessLogistics;
                case "Maintenance":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessMaintenance;
                case "Manufacturing":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessManufacturing;
                case "Other":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessOther;
                case "Project":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessProject;
                case "Purchasing":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessPurchasing;
                case "Sales":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessSales;
                case "Service":
                    return ApplicationMetaDataListValues.CustomerProcessesLists.CustomerProcessService;
                default:
                    // Unrecognised names end up here, and so does null, because a switch on a null
                    // string matches no case label.
                    return new List<string>();
            }
        }
    }
}
