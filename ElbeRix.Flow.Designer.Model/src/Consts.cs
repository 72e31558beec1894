/*
 * Gathers shared string constants: segment names, error messages, labels and icon names. Because
 * they are const, each value is copied into any assembly that uses it when that assembly is
 * compiled, so changing a value here needs those assemblies rebuilt.
 */
using System;

namespace ElbeRix.Flow.Designer.Model
{
    public static class Consts
    {
        public const string ENVIRONMENT = "Environment";
        /// <summary>
        /// Same text as the first entry of ProcessBusinessSegmentList.
        /// </summary>
        public const string NOT_SELECTED = "Not selected";
        public const string IMAGE_STRING = "ImageString";
        /// <summary>
        /// These twelve segment names match ProcessBusinessSegmentList entry for entry, so a value
        /// picked from that list can be compared to them.
        /// </summary>
        public const string ADMINISTRATION = "Administration";
        public const string ENGINEERING = "Engineering";
        /// <summary>
        /// Referenced as FINANSE, but the value is 'Finance', matching the list entry.
        /// </summary>
        public const string FINANSE = "Finance";
        public const string HEALTHCARE = "Healthcare";
        public const string LOGISTICS = "Logistics";
        public const string MAINTENANCE = "Maintenance";
        public const string MANUFACTURING = "Manufacturing";
        public const string OTHER = "Other";
        public const string PROJECT = "Project";
        public const string PURCHASING = "Purchasing";
        public const string SALES = "Sales";
        public const string SERVICE = "Service";
        /// <summary>
        /// Message texts for failures to find or save an application package folder or name.
        /// </summary>
        public const string UNABLE_TO_FIND_APP_PACKAGE_FOLDER = "Unable to find application package folder";
        public const string UNABLE_TO_SAVE_APP_PACKAGE_FOLDER = "Unable to save application package folder";
        public const string UNABLE_TO_SAVE_APP_PACKAGE_NAME = "Unable to save application package name";
        public const string ROLE_TAGS = "Role tags";
        public const string CONNECTORS = "Connectors";
        public const string USERNAME = "User name";
        public const string PASSWORD = "Password";
        public const string DEVICES = "Devices";
        public const string ROLES_USER = "Assigned users";
        public const string ROLE_ACCESS = "Role access";
        public const string INFO = "Info";
        public const string EDIT = "Edit";
        public const string ROLES = "Roles";
        public const string MENU = "Menu";
        public const string INBOX = "Inbox";
        public const string WORKFLOW_ITEM = "Workflow Item";
        public const string CATEGORY = "Category";
        public const string TEXT = "Text";
        /// <summary>
        /// Icon names, not display text.
        /// </summary>
        public const string FOLDER_OPEN_ICON = "folder-open";
        public const string ADMIN_MENU_CONFIG_ICON = "admin-menu-config";
        public const string SKIP = "Skip";
        public const string ROLE = "Role";
        public const string NEW_CONNECTOR_NAME = "NewConnectorName";
        public const string DESCRIPTION = "Description";
        public const string COPYRIGHT = "Copyright";
    }
}
