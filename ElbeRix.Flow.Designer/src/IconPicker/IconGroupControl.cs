/*
 * User control showing one named group of icons as a label above a flow panel of IconControl
 * children. Bind adds one child per icon, marks the child whose code name matches the current
 * selection, and routes each child's click and double-click to the caller's callbacks with that
 * icon's code name. The deselect methods then clear selection state on the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.IconPicker
{
    public partial class IconGroupControl : UserControl
    {
        public IconGroupControl()
        {
            InitializeComponent();

            if (!DesignMode)
            {
                // GrowAndShrink lets both the control and its panel shrink to their content, not
                // only grow.
                AutoSizeMode = iconsLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            }
        }

        /// <summary>
        /// Clears selection on each icon whose code name differs; the matching icon keeps its
        /// current state rather than being selected.
        /// </summary>
        public void DeselectAllExcept(IconCodeName codeName)
        {
            iconsLayout.Controls
                .OfType<IconControl>()
                .ForEach(iconControl =>
                {
                    if (iconControl.IconCodeName != codeName)
                    {
                        iconControl.SetSelected(false);
                        return;
                    }
                });
        }

        /// <summary>
        /// Clears selection on every IconControl in the panel.
        /// </summary>
        public void DeselectAll(IconCodeName codeName)
        {
            void Deselect(IconControl iconControl)
            {
                iconControl.SetSelected(false);
            }

            iconsLayout.Controls
                .OfType<IconControl>()
                .ForEach(Deselect);
        }

        public void Bind(string groupName, IEnumerable<Icon<ImageProvider>> icons, IMaybe<IconCodeName> selectedCodeName
            , float imageScale, Action<IconCodeName> iconSelected, Action<IconCodeName> iconDoubleClicked)
        {
            // Layout is suspended so the panel arranges all new children once on ResumeLayout
            // instead of after each Add; children from an earlier Bind are kept, not removed.
            iconsLayout.SuspendLayout();
            categoryLabel.Text = groupName;
            foreach (var icon in icons)
            {
                iconsLayout.Controls.Add(CreateAndBind(icon, selectedCodeName, imageScale, iconSelected, iconDoubleClicked));
            }
            iconsLayout.ResumeLayout();
        }

        private IconControl CreateAndBind(Icon<ImageProvider> icon, IMaybe<IconCodeName> selectedCodeName, float imageScale, Action<IconCodeName> iconSelected, Action<IconCodeName> iconDoubleClicked)
        {
            IconControl iconControl = new IconControl();
            // ValueEquals is true only when a selection exists and equals this icon's code name.
            iconControl.Bind(
                icon,
                imageScale,
                selectedCodeName.ValueEquals(icon.CodeName),
                () => iconSelected(icon.CodeName),
                () => iconDoubleClicked(icon.CodeName));
            return iconControl;
        }
    }
}
