/*
 * Holds one list of process names for each business segment, twelve lists in all, whose field
 * suffixes match the segment names in ProcessBusinessSegmentList apart from its 'Not selected'
 * entry. Every list ends with 'Other'. The lists are static fields created once, so every caller
 * shares the same instances.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Model.ApplicationMetaDataListValues
{
    public static class  CustomerProcessesLists
    {
        public static List<string> CustomerProcessAdministration = new List<string> { "Time and Attendance", "Expense Reporting", "Employee Management", "Document Management", "Surveys", "Other" };
        public static List<string> CustomerProcessEngineering = new List<string> { "Change Requests", "Approvals", "Part Revisions", "Drawings", "Other" };
        public static List<string> CustomerProcessFinance = new List<string> { "Invoice Management", "Posting Control", "Invoice Approval", "Accounts Payable", "Accounts Receivable", "External Vouchers", "Chart of Accounts Management", "Other" };
        /// <summary>
        /// Healthcare lists a process with the same name as the segment itself, plus 'Other'.
        /// </summary>
        public static List<string> CustomerProcessHealthcare = new List<string> { "Healthcare", "Other" };
        public static List<string> CustomerProcessLogistics = new List<string> { "Pick-Pack-Ship", "Inventory Transfer", "Stock Control", "Arrival", "Returns", "Counting", "Quality Control", "Other" };
        public static List<string> CustomerProcessMaintenance = new List<string> { "Fault Reporting", "Work Order Management", "Material Issuing", "Equipment Management", "Work Order Reporting", "Preventive Maintenance", "Resource Management", "Risk Management", "Other" };
        public static List<string> CustomerProcessManufacturing = new List<string> { "Planning", "Material Issuing and Picking", "Operation Reporting", "Kanban", "Scrap Management", "Quality Management", "Other" };
        /// <summary>
        /// The Other segment offers only 'Other', so none of the lists is empty.
        /// </summary>
        public static List<string> CustomerProcessOther = new List<string> { "Other" };
        /// <summary>
        /// Project shares 'Time Reporting' with Service.
        /// </summary>
        public static List<string> CustomerProcessProject = new List<string> { "Time Reporting", "Project Management", "Other" };
        public static List<string> CustomerProcessPurchasing = new List<string> { "Request for Proposal", "Agreement Management", "Purchase Requisitions", "Purchase Orders", "Supplier Management", "Purchase Authorization", "Other" };
        public static List<string> CustomerProcessSales = new List<string> { "Accounts and Contacts", "Activity Management", "Opportunity Management", "Order Handling", "Sales Forecasting", "Customer Management", "Other" };
        /// <summary>
        /// Service repeats Maintenance's first seven entries in the same order, then adds 'Time
        /// Reporting' and 'Customer and Agreement Management' before 'Risk Management'.
        /// </summary>
        public static List<string> CustomerProcessService = new List<string> { "Fault Reporting", "Work Order Management", "Material Issuing", "Equipment Management", "Work Order Reporting", "Preventive Maintenance", "Resource Management", "Time Reporting", "Customer and Agreement Management", "Risk Management", "Other" };
    }
}
