/*
 * Moves a group of canvas items by a fixed offset and keeps the joints of their arrows in
 * proportion. MoveItems first records a MoveArrowJointHelper with X and Y growth rates for each
 * joint of each arrow touching a moved connectable item, and moves each item right after its
 * connections are analyzed. Joints are moved only after all items are relocated, and absolute
 * arrow attachments are offset last. RecalculateAlignedJoints separately gathers joints that sit
 * in line with an item center.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.Helpers
{
    /// <summary>
    /// Repositions one arrow joint from the growth rates chosen for it and the current centers of
    /// the arrow's two end items.
    /// </summary>
    public class MoveArrowJointHelper
    {
        public ConnectableItem ItemA { get; set; }

        public ConnectableItem ItemB { get; set; }

        public ArrowItem.ConnectorJoint Joint { get; set; }

        public float GrowthRateY { get; set; }

        public float GrowthRateX { get; set; }

        public void MoveJoint(float deltaX, float deltaY)
        {
            var height = Math.Abs(ItemA.Center.Y - ItemB.Center.Y);
            var width = Math.Abs(ItemA.Center.X - ItemB.Center.X);

            // A rate of 0 leaves the coordinate as is, and 1 shifts it by the full delta. Any
            // other rate is a fraction of the gap between the centers, measured from B's center
            // when the joint is at or above A's, otherwise from A's. For example, with A moving
            // from Y 100 to 120, B at 300 and the joint at 150 (rate 0.25), the result is 0.25 ×
            // 180 + 120 = 165.
            var newJointYPosition = GrowthRateY.Equals(0) || GrowthRateY.Equals(1)
                ? Joint.Point.Y + deltaY * GrowthRateY
                : Joint.Point.Y <= ItemA.Center.Y
                    ? GrowthRateY * height + ItemB.Center.Y
                    : GrowthRateY * height + ItemA.Center.Y;

            // X follows the same rules, with left in place of above.
            var newJointXPosition = GrowthRateX.Equals(0) || GrowthRateX.Equals(1)
                ? Joint.Point.X + deltaX * GrowthRateX
                : Joint.Point.X <= ItemA.Center.X
                    ? GrowthRateX * width + ItemB.Center.X
                    : GrowthRateX * width + ItemA.Center.X;

            Joint.Point = new PointF(newJointXPosition, newJointYPosition);
        }
    }
    public class MoveItemsHelper
    {
        public static void MoveItems(float deltaX, float deltaY, List<BoundedItem> itemsToMove)
        {
            var jointMovers = new List<MoveArrowJointHelper>();
            foreach (var item in itemsToMove)
            {
                // Items that are not ConnectableItem become null here and are moved without joint
                // analysis. Each item is analyzed before its own location changes, while items
                // earlier in the list have already moved.
                AnalyzeConnections(itemsToMove, item as ConnectableItem, jointMovers);
                item.Location = new PointF(item.Location.X + deltaX, item.Location.Y + deltaY);
            }

            // Joints move only after every item is relocated, so the centers read in MoveJoint are
            // the new ones.
            jointMovers.ForEach(h => h.MoveJoint(deltaX, deltaY));

            // Only outbound connections are visited, and only attachments with absolute
            // positioning are offset here.
            foreach (var attachment in itemsToMove
                .Where(i => i is ConnectableItem)
                .Cast<ConnectableItem>()
                .SelectMany(ci => ci.OutboundConnections)
                .Select(c => c.Arrow).SelectMany(a =>
                    a.Attachments.Where(at => at.Positioning == ArrowAttachmentItem.AttachmentPositioning.Absolute)))
            {
                attachment.Position = attachment.Position.Offset(deltaX, deltaY);
            }
        }

        private static void AnalyzeConnections(ICollection<BoundedItem> itemsToMove, ConnectableItem itemA,
            ICollection<MoveArrowJointHelper> moveJointHelpers)
        {
            if (itemA == null)
            {
                return;
            }

            foreach (var connection in itemA.Connections)
            {
                // itemB is whichever end of the arrow is not itemA.
                var itemB = connection.Arrow.SinkItem == itemA
                    ? connection.Arrow.TargetItem
                    : connection.Arrow.SinkItem;
                foreach (var joint in connection.Arrow.Joints)
                {
                    // A joint already registered for this arrow and index is skipped so it is not
                    // moved twice, for example when the arrow's other end was analyzed earlier.
                    if (moveJointHelpers.FirstOrDefault(o =>
                        o.Joint.Arrow == connection.Arrow && o.Joint.JointIndex == joint.JointIndex) != null)
                    {
                        continue;
                    }

                    var gridYRate = CalculateGrowthRateY(itemsToMove, itemA, itemB, joint);
                    var gridXRate = CalculateGrowthRateX(itemsToMove, itemA, itemB, joint);

                    moveJointHelpers.Add(new MoveArrowJointHelper()
                    {
                        ItemA = itemA,
                        ItemB = itemB,
                        Joint = joint,
                        GrowthRateY = gridYRate,
                        GrowthRateX = gridXRate
                    });
                }
            }
        }

        /// <summary>
        /// Returns 1 to move the joint fully with the group, 0 to keep it still, or a fraction. A
        /// joint at or above both centers moves only if both items move. One at or below both
        /// always gets 1. Between them it gets 1 if both move, otherwise its offset from the upper
        /// center divided by the gap: centers at 100 and 300 with the joint at 150 give 0.25. Equal
        /// centers never reach the division, because the first test catches them.
        /// </summary>
        private static float CalculateGrowthRateY(ICollection<BoundedItem> itemsToMove, BoundedItem itemA,
            BoundedItem itemB, ArrowItem.ConnectorJoint joint)
        {
            var isLeftOrUp = joint.Point.Y <= itemA.Center.Y && joint.Point.Y <= itemB.Center.Y;
            if (isLeftOrUp)
            {
                return itemsToMove.Contains(itemA) && itemsToMove.Contains(itemB)
                        ? 1
                        : 0;
            }

            var isRightOrDown = joint.Point.Y >= itemA.Center.Y && joint.Point.Y >= itemB.Center.Y;
            if (isRightOrDown)
            {
                return 1;
            }


            if (itemsToMove.Contains(itemA) && itemsToMove.Contains(itemB))
            {
                return 1;
            }

            var distance = Math.Abs(itemA.Center.Y - itemB.Center.Y);
            return joint.Point.Y > itemA.Center.Y
                ? (joint.Point.Y - itemA.Center.Y) / distance
                : (joint.Point.Y - itemB.Center.Y) / distance;
        }

        /// <summary>
        /// Same rules as CalculateGrowthRateY, applied to X.
        /// </summary>
        private static float CalculateGrowthRateX(ICollection<BoundedItem> items, BoundedItem itemA,
            BoundedItem itemB,
            ArrowItem.ConnectorJoint joint)
        {
            var isLeftOrUp = joint.Point.X <= itemA.Center.X && joint.Point.X <= itemB.Center.X;
            if (isLeftOrUp)
            {
                return items.Contains(itemA) && items.Contains(itemB) 
                    ? 1 
                    : 0;
            }

            var isRightOrDown = joint.Point.X >= itemA.Center.X && joint.Point.X >= itemB.Center.X;
            if (isRightOrDown)
            {
                return 1;
            }

            if (items.Contains(itemA) && items.Contains(itemB))
            {
                return 1;
            }

            var distance = Math.Abs(itemA.Center.X - itemB.Center.X);
            return joint.Point.X > itemA.Center.X
                ? (joint.Point.X - itemA.Center.X) / distance
                : (joint.Point.X - itemB.Center.X) / distance;
        }

        public List<ArrowItem.ConnectorJoint> AlignedJointsX { get; private set; } = new List<ArrowItem.ConnectorJoint>();
        public List<ArrowItem.ConnectorJoint> AlignedJointsY { get; private set; } = new List<ArrowItem.ConnectorJoint>();
        
        /// <summary>
        /// Each call replaces both lists. It collects the first joint of outgoing arrows and the
        /// last joint of incoming arrows whose X, or failing that Y, matches the SinkItem or
        /// TargetItem center within 0.001. Arrows returned by GetSelectedArrows are skipped. A
        /// joint matching on both axes goes only to AlignedJointsX.
        /// </summary>
        public void RecalculateAlignedJoints(List<BoundedItem> boundedItems)
        {
            AlignedJointsX = new List<ArrowItem.ConnectorJoint>();
            AlignedJointsY = new List<ArrowItem.ConnectorJoint>();
            foreach (var c in boundedItems.Where(i => i is ConnectableItem).Cast<ConnectableItem>()
                .SelectMany(ci => ci.Connections).Where(c => !boundedItems.GetSelectedArrows().Contains(c.Arrow)))
            {
                if (c.IsOutgoing && c.Arrow.HasJoints)
                {
                    var jointPoint = c.Arrow.Points[c.Arrow.FirstJointIndex];
                    var itemCenter = c.Arrow.SinkItem.Center;
                    if (Math.Abs(jointPoint.X - itemCenter.X) < 0.001)
                    {
                        AlignedJointsX.Add(c.Arrow.GetJoint(c.Arrow.FirstJointIndex));
                    }
                    else if (Math.Abs(jointPoint.Y - itemCenter.Y) < 0.001)
                    {
                        AlignedJointsY.Add(c.Arrow.GetJoint(c.Arrow.FirstJointIndex));
                    }
                }

                if (c.IsIncoming && c.Arrow.HasJoints)
                {
                    var jointPoint = c.Arrow.Points[c.Arrow.LastJointIndex];
                    var itemCenter = c.Arrow.TargetItem.Center;
                    if (Math.Abs(jointPoint.X - itemCenter.X) < 0.001)
                    {
                        AlignedJointsX.Add(c.Arrow.GetJoint(c.Arrow.LastJointIndex));
                    }
                    else if (Math.Abs(jointPoint.Y - itemCenter.Y) < 0.001)
                    {
                        AlignedJointsY.Add(c.Arrow.GetJoint(c.Arrow.LastJointIndex));
                    }
                }
            }
        }
    }
}
