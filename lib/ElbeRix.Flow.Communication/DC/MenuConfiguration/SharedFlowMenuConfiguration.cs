using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC;

namespace ElbeRix.Flow.Communication.DC.MenuConfiguration
{

    /// <summary>
    /// A menu: entries at the top, categories holding more entries, and the roles that see it.
    /// </summary>
    [Serializable]
    public class SharedFlowMenuConfiguration
    {
        public SharedFlowMenuConfiguration()
        {
            this.RootItems = new List<SharedDesignerMenuItem>();
            this.Categories = new List<SharedFlowMenuCategory>();
            this.RoleNames = new List<string>();
        }

        public Guid Identifier { get; set; }

        public string Name { get; set; }

        public Guid FolderIdentifier { get; set; }

        public SharedMultilanguageString Title { get; set; }

        /// <summary>
        /// The application package the menu belongs to, or Guid.Empty.
        /// </summary>
        public Guid ApplicationPackageId { get; set; }

        public List<SharedDesignerMenuItem> RootItems { get; set; }

        public List<SharedFlowMenuCategory> Categories { get; set; }

        public List<string> RoleNames { get; set; }

        /// <summary>
        /// Orders the menus shown to a user.
        /// </summary>
        public int Priority { get; set; }

        public bool DontShowInPortal { get; set; }

        public bool DontShowInClient { get; set; }
    }
}
