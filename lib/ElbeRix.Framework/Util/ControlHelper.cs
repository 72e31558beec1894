using System.Windows.Forms;

namespace ElbeRix.Framework.Util
{
    public static class ControlHelper
    {
        /// <summary>
        /// The nearest control of type T among the control's parents, or null when there is none.
        /// </summary>
        public static T FindParentControl<T>(Control control) where T : Control
        {
            for (var parent = control?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is T found)
                    return found;
            }
            return null;
        }
    }
}
