/*
 * A serializable menu category with an identifier, a multilanguage title and its menu entries.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC;

namespace ElbeRix.Flow.Communication.DC.MenuConfiguration
{

    /// <summary>
    /// A titled group of menu entries.
    /// </summary>
    [Serializable]
    public class SharedFlowMenuCategory
    {
        /// <summary>
        /// Title and Items start empty, not null; Identifier stays Guid.Empty until a caller sets
        /// it.
        /// </summary>
        public SharedFlowMenuCategory()
        {
            this.Title = new SharedMultilanguageString();
            this.Items = new List<SharedDesignerMenuItem>();
        }

        public Guid Identifier { get; set; }

        public SharedMultilanguageString Title { get; set; }

        public List<SharedDesignerMenuItem> Items { get; set; }
    }
}
