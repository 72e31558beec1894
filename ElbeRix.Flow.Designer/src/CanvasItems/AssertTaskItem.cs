/*
 * Canvas node for an assertion step. It is drawn as a 32-pixel "assertion" image in a 42×42 box,
 * and its settings are kept in the item's Tag as an AssertionConfiguration2. It allows one
 * outgoing sequence arrow, and text search goes to the configuration when one is attached.
 */
using System.Drawing;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.CanvasItems
{
    public class AssertTaskItem : ImageItem
    {
        public AssertTaskItem() : base()
        {
            Image = new MultiScaleImage("assertion", 32);
            Size = new SizeF(42, 42);
        }

        public AssertionConfiguration2 Configuration
        {
            // Returns null when Tag is empty or holds another type, which makes SearchForText fall
            // back to the base item.
            get => Tag as AssertionConfiguration2;
            set { Tag = value; }
        }

        public override bool AcceptsOutgoingConnections(System.Type arrowType)
        {
            return arrowType == typeof(SequenceArrow);
        }

        public override bool AcceptsMultipleOutgoingConnections(System.Type arrowType)
        {
            return false;
        }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (Configuration != null)
            {
                return Configuration.SearchForText(searchTerm, out matchingText);
            }
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
