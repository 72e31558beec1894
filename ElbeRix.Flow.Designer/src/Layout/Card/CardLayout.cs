/*
 * Sets out a card made of top, left, center and right segments, each with a layout direction and a
 * rule that decides which item kinds it accepts. The rules read the state of other segments, so
 * whether one segment takes an item depends on what the others hold. An image may sit on the left
 * or on top but not both, the center takes text and chips, and the right takes icons and a single
 * text item.
 */
using System;
using System.Drawing;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout.Card {
	internal class CardLayout {
		private readonly LayoutSegment _topSegment;
		private readonly LayoutSegment _leftSegment;
		private readonly LayoutSegment _centerSegment;
		private readonly LayoutSegment _rightSegment;

		/// <summary>
		/// The rules are instance methods that read the segment fields only when called, so the
		/// order in which the segments are built here does not matter.
		/// </summary>
		public CardLayout() {
			_leftSegment = new LayoutSegment(LayoutDirection.Vertical, LeftSegmentCanAccept);
			_topSegment = new LayoutSegment(LayoutDirection.Horizontal, TopSegmentCanAccept);
			_centerSegment = new LayoutSegment(LayoutDirection.Vertical, CenterSegmentCanAccept);
			_rightSegment = new LayoutSegment(LayoutDirection.Vertical, RightSegmentCanAccept);
		}

		/// <summary>
		/// An image goes left only when both left and top are empty, which keeps a single image on
		/// the card. An icon needs only an empty left segment, and every other kind is refused.
		/// </summary>
		private bool LeftSegmentCanAccept(LayoutItemKind itemKind) {
			if (itemKind == LayoutItemKind.Image) {
				return _leftSegment.IsEmpty && _topSegment.IsEmpty;
			}

			if (itemKind == LayoutItemKind.Icon) {
				return _leftSegment.IsEmpty;
			}

			return false;
		}

		/// <summary>
		/// Mirrors the left rule: the top segment takes only an image, and only while it is empty
		/// and the left segment holds no image.
		/// </summary>
		private bool TopSegmentCanAccept(LayoutItemKind itemKind) {
			return _topSegment.IsEmpty && !_leftSegment.Contains(LayoutItemKind.Image) && itemKind == LayoutItemKind.Image;
		}

		private bool CenterSegmentCanAccept(LayoutItemKind itemKind) {
			return itemKind == LayoutItemKind.Text || itemKind == LayoutItemKind.Chip;
		}

		/// <summary>
		/// The right segment takes any number of icons but at most one text item.
		/// </summary>
		private bool RightSegmentCanAccept(LayoutItemKind itemKind) {
			if (itemKind == LayoutItemKind.Icon) {
				return true;
			}

			return itemKind == LayoutItemKind.Text && !_rightSegment.Contains(itemKind);
		}
	}

	internal class VisualCardLayout {
	}

	internal class VisualDropZone {
		public VisualDropZone(Rectangle bounds) {
			Bounds = bounds;
		}

		public Rectangle Bounds { get; }
	}

	internal class VisualItem {
		public VisualItem(Rectangle bounds) {
			Bounds = bounds;
		}

		public Rectangle Bounds { get; }
	}

	/// <summary>
	/// Pairs a direction with the acceptance rule supplied by the owning layout.
	/// </summary>
	internal class LayoutSegment {
		public LayoutSegment(LayoutDirection direction, Func<LayoutItemKind, bool> canAccept) {
			Direction = direction;
			_canAccept = canAccept;
		}

		private readonly Func<LayoutItemKind, bool> _canAccept;

		public LayoutDirection Direction { get; }
		public bool IsEmpty { get; }

		public bool Contains(LayoutItemKind itemKind) {
			return false;
		}
	}

	internal class LayoutItem {
	}
}
