/*
 * Mutable settings holding a pinned flag, an icon string and a background colour index, none of
 * them validated here.
 */
using ElbeRix.Controls.PropertyGrid;
using System;
using System.ComponentModel;

namespace ElbeRix.Flow.Designer.VisualEditor
{
    public class PinnedConfiguration
    {
        public Boolean IsPinned
        {
            get;
            set;
        }

        public String IconString
        {
            get;
            set;
        }

        public Int32 BackgroundColorIndex
        {
            get;
            set;
        }
    }
}
