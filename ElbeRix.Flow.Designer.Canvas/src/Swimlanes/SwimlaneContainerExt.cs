using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{
    public static class SwimlaneContainerExt
    {

        /// <returns>The swimline below this item or null if this item is the bottom swimline.</returns>
        public static Swimlane LowerSwimlane(this SwimlaneContainer container, Swimlane swimLine)
        {
            // Lanes are compared by EndY, which relies on lanes not overlapping; this returns the
            // nearest lane below.
            return container.Swimlanes.Where(s => swimLine.EndY < s.EndY).OrderBy(s => s.StartY).FirstOrDefault();
        }

        public static List<Swimlane> LowerOrEqualSwimlanes(this SwimlaneContainer container, Swimlane swimLine)
        {
            return container.Swimlanes.Where(s => swimLine.EndY <= s.EndY).ToList();
        }

        /// <returns>Returns an empty list if this item is the bottom swimline. </returns>
        public static List<Swimlane> LowerSwimlanes(this SwimlaneContainer container, Swimlane swimLine)
        {
            return container.Swimlanes.Where(s => swimLine.EndY < s.EndY).ToList();
        }


        /// <returns>Swimline above this item or null if there is no item above.</returns>
        public static Swimlane HigherSwimlane(this SwimlaneContainer container, Swimlane swimLine)
        {
            return container.Swimlanes.Where(s => s.EndY < swimLine.EndY).OrderByDescending(s => s.EndY).FirstOrDefault();
        }

        public static List<Swimlane> HigherOrEqualSwimlanes(this SwimlaneContainer container, Swimlane swimLine)
        {
            return container.Swimlanes.Where(s => s.EndY <= swimLine.EndY).ToList();
        }

        /// <returns>Returns an empty list if this item is the top swimline. </returns>
        public static List<Swimlane> HigherSwimlanes(this SwimlaneContainer container, Swimlane swimLine)
        {
            return container.Swimlanes.Where(s => s.EndY < swimLine.EndY).ToList();
        }

        /// <summary>
        /// Returns the first lane containing the point, so on a shared border the earlier lane in
        /// the list wins.
        /// </summary>
        public static Swimlane SwimlaneAtPointOrNull(this SwimlaneContainer container, PointF location)
        {
            return container.Swimlanes.FirstOrDefault(s => s.StartY <= location.Y && location.Y <= s.EndY);
        }
    }
}
