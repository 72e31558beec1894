/*
 * Keeps every canvas item in one ordered list and mirrors arrows, text labels and bounded items
 * into per-type sets, so each kind can be enumerated without a scan. Add, Insert, the indexer
 * setter, Remove and Clear each update the list and the matching set together, and any new mutator
 * must do the same. Notification items are held apart and never appear in Count, indexing or
 * enumeration. The connection queries scan the arrow set and match an item against each arrow's
 * TargetItem and SinkItem.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas
{
    /// <summary>
    /// Represents all canvas items for a screen. The most basic data structure needed to
    /// represent graphics on a canvas.
    /// </summary>
    public class CanvasItemList : IList<CanvasItem>
    {
        private readonly List<CanvasItem> all = new List<CanvasItem>();
        /// <summary>
        /// Duplicates collapse in these sets while `all` keeps every copy. Adding the same arrow
        /// twice therefore leaves one set entry, and a single Remove clears it from the set while
        /// one copy stays in `all`.
        /// </summary>
        private readonly HashSet<ArrowItem> arrows = new HashSet<ArrowItem>();
        private readonly HashSet<TextLabelItem> textLabels = new HashSet<TextLabelItem>();
        private readonly HashSet<BoundedItem> boundedItems = new HashSet<BoundedItem>();
        /// <summary>
        /// Notifications live only here, outside `all`, and Clear is the only shown call that
        /// empties both.
        /// </summary>
        private readonly List<NotificationItem> notifications = new List<NotificationItem>();

        public IEnumerable<ArrowItem> Arrows => arrows;

        public IEnumerable<TextLabelItem> TextLabels => textLabels;

        public IEnumerable<BoundedItem> BoundedItems => boundedItems;

        public IList<NotificationItem> Notifications => notifications;

        public int IndexOf(CanvasItem item)
        {
            return all.IndexOf(item);
        }

        /// <summary>
        /// Really only useful for artificial things where you can handcode the identity and will never
        /// generate a GUID (i.e. DS_END, etc)
        /// </summary>
        public BoundedItem GetBoundedItemByIdentity(string identity)
        {
            // A linear scan that returns null when nothing matches. If several items share an
            // identity, it returns whichever the set yields first.
            return boundedItems.FirstOrDefault(x => x.Identity == identity);
        }

        public void Insert(int index, CanvasItem item)
        {
            // The type checks run in this order, so an item matching several kinds is filed only
            // under the first. Items of other kinds go into `all` alone.
            if (item is ArrowItem)
                arrows.Add(item as ArrowItem);
            else if (item is TextLabelItem)
                textLabels.Add(item as TextLabelItem);
            else if (item is BoundedItem)
                boundedItems.Add(item as BoundedItem);

            all.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            throw new System.NotImplementedException();
        }

        public CanvasItem this[int index]
        {
            get { return all[index]; }
            set
            {
                // The outgoing item is dropped from whichever set holds it. The as-casts give null
                // for the other kinds, and HashSet.Remove(null) then simply returns false.
                arrows.Remove(all[index] as ArrowItem);
                textLabels.Remove(all[index] as TextLabelItem);
                boundedItems.Remove(all[index] as BoundedItem);

                if (value is ArrowItem)
                    arrows.Add(value as ArrowItem);
                else if (value is TextLabelItem)
                    textLabels.Add(value as TextLabelItem);
                else if (value is BoundedItem)
                    boundedItems.Add(value as BoundedItem);

                all[index] = value;
            }
        }

        public void Add(CanvasItem item)
        {
            if (item is ArrowItem)
                arrows.Add(item as ArrowItem);
            else if (item is TextLabelItem)
                textLabels.Add(item as TextLabelItem);
            else if (item is BoundedItem)
                boundedItems.Add(item as BoundedItem);

            all.Add(item);
        }

        public void Add(NotificationItem item)
        {
            notifications.Add(item);
        }

        public bool Remove(NotificationItem item)
        {
            return notifications.Remove(item);
        }

        public void Clear()
        {
            // Also empties notifications, although they are not part of the indexed list.
            all.Clear();
            arrows.Clear();
            textLabels.Clear();
            boundedItems.Clear();
            notifications.Clear();
        }

        public bool Contains(CanvasItem item)
        {
            return all.Contains(item);
        }

        public void CopyTo(CanvasItem[] array, int arrayIndex)
        {
            all.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return all.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(CanvasItem item)
        {
            // Uses the same null-tolerant set removals as the indexer setter, and the result
            // reports only whether `all` held the item.
            arrows.Remove(item as ArrowItem);
            textLabels.Remove(item as TextLabelItem);
            boundedItems.Remove(item as BoundedItem);

            return all.Remove(item);
        }

        public IEnumerator<CanvasItem> GetEnumerator()
        {
            return all.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return all.GetEnumerator();
        }

        /// <summary>
        /// IsOutgoing is true when the item is the arrow's SinkItem. An arrow with the item at both
        /// ends is therefore reported once, as outgoing. The query is lazy and is re-run on each
        /// enumeration.
        /// </summary>
        public IEnumerable<ConnectableItem.Connection> Connections(ConnectableItem item)
        {
            return arrows
                .Where(a => a.TargetItem == item || a.SinkItem == item)
                .Select(a => new ConnectableItem.Connection
                {
                    Arrow = a,
                    IsOutgoing = a.SinkItem == item
                });
        }

        /// <summary>
        /// Arrows whose TargetItem is the item, all marked as not outgoing.
        /// </summary>
        public IEnumerable<ConnectableItem.Connection> InboundConnections(ConnectableItem item)
        {
            return arrows
                .Where(a => a.TargetItem == item)
                .Select(a => new ConnectableItem.Connection
                {
                    Arrow = a,
                    IsOutgoing = false
                });
        }

        /// <summary>
        /// Arrows whose SinkItem is the item, all marked as outgoing.
        /// </summary>
        public IEnumerable<ConnectableItem.Connection> OutboundConnections(ConnectableItem item)
        {
            return arrows
                .Where(a => a.SinkItem == item)
                .Select(a => new ConnectableItem.Connection
                {
                    Arrow = a,
                    IsOutgoing = true
                });
        }
    }
}
