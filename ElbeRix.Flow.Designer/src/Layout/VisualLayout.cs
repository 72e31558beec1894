using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Layout.Renderers;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout
{
	/// <summary>
	/// Contains a number of <see cref="VisualRow"/> that make up a physical
	/// rendition of a <see cref="Layout"/>.
	/// </summary>
	internal class VisualLayout
	{
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="rows">The list of instruction rows to be included in this visual layout.</param>
		/// <param name="visualColumns">The maximum number of instructions on a phyisical row of this layout. A <see cref="LayoutRow"/> may
		/// contain more instructions than this number, and will be represented physically by spanning more than one visual row..</param>
		/// <param name="width">The width in pixels available for this layout.<param>
		/// <param name="rendererFactory">The <see cref="InstructionRendererFactory"/> that will be used to obtain renderers for
		/// this layout's <see cref="VisualRow"/>s and <see cref="VisualCell"/>s.</param>
		public static VisualLayout Create(IEnumerable<LayoutRow> rows, int visualColumns, int width, InstructionRendererFactory rendererFactory)
		{
			// The sequence is enumerated twice, once here to build rows and again in the
			// constructor, so it is materialized first to keep both passes over the same rows.
			rows = rows.ToArray();

			int layoutRowIndex = 0;
			int totalHeight = 0;
			List<VisualRow> allRows = new List<VisualRow>();

			foreach (var instructionRow in rows)
			{
				// Each visual row is positioned at the running total height, so rows are stacked
				// top to bottom in layout order; ToArray forces the lazy iterator once so the sum
				// below reads the same rows.
				var visualRows = CreateVisualRows(instructionRow, visualColumns, totalHeight, width, rendererFactory).ToArray();
				allRows.AddRange(visualRows);
				// Example: a layout row with 5 instructions and 2 columns yields 3 visual rows;
				// their heights are all added before the next layout row starts.
				totalHeight += visualRows.Sum(r => r.Height);

				++layoutRowIndex;
			}

			return new VisualLayout(allRows, rows, visualColumns, width);
		}

		private static IEnumerable<VisualRow> CreateVisualRows(LayoutRow row, int columns, int top, int width, InstructionRendererFactory rendererFactory)
		{
			// A layout row is split into chunks of at most columns instructions. A row with no
			// instructions yields no visual row at all, so it takes no height and draws nothing.
			// The column count must be positive or this loop never ends.
			for (int offset = 0; offset < row.InstructionCount; offset += columns)
			{
				var visualRow = new VisualRow(row, offset, columns, top, width, rendererFactory);
				yield return visualRow;
				// Advancing top here lets the next chunk start directly below this one; the caller
				// relies on the sum of these heights matching.
				top += visualRow.Height;
			}
		}

		/// <summary>
		/// The names of properties that could cause a change in appearance when modified
		/// for any <see cref="InstructionBase"/> used to create this layout.
		/// </summary>
		public IEnumerable<string> RendererWatchProperties
		{
			get
			{
				// Several cells can watch the same property, so duplicates are removed.
				return
					(from r in VisualRows
					from c in r.Cells
					from p in c.RendererWatchProperties
					select p).Distinct();
			}
		}

		/// <summary>
		/// Renders this layout at the specified origin, using the supplied graphics object.
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> object used to render the layout.</param>
		/// <param name="frame">The <see cref="Rectangle"/> within which the layout should be rendered. The layout
		/// is positioned by the <see cref="Rectangle.Location"/> member and rendered so that is does not exceed
		/// <see cref="Rectangle.Width"/>. If the layout is taller then <see cref="Rectangle.Height"/>, then it
		/// will be clipped accordingly when rendered.<param>
		/// <param name="selected">The <see cref="InstructionBase"/> that currently has focus in the current layout editor.</param>
		/// <param name="insertion">The <see cref="CellInsertionPoint"/> that represents an indicated insertion location in
		/// the current layout editor.</param>
		public void Render(Graphics g, Rectangle frame, InstructionBase selected, CellInsertionPoint insertion, ILayoutEditorProblemSource problemSource)
		{
			// Cells are drawn first so the insertion bar and grouping marks land on top of them.
			foreach (var row in _visualRows)
				row.Render(g, frame.X, frame.Y, selected, problemSource);

			if (insertion != null)
				RenderInsertion(g, frame, insertion);

			RenderGroupingIndicators(g, frame);
		}

		private void RenderGroupingIndicators(Graphics g, Rectangle frame)
		{
			// Visual rows are grouped by the layout row they came from; only rows that wrapped
			// onto more than one visual row get a grouping mark.
			var managedRows =
				from vr in _visualRows
				group vr by vr.LayoutRow into grp
				select grp;

			foreach (var group in managedRows)
			{
				VisualRow[] vrs = group.ToArray();
				if (vrs.Length > 1)
				{
					// Draw the grouping indicator from the first to the last visual row
					// that make up the represented layout row.
					VisualLayoutPaint.DrawGroupingIndicator(g, frame, vrs.First().Top, vrs.Sum(r => r.Height));
				}
			}
		}

		/// <summary>
		/// Renders the current cell insertion point visually.
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> object used to render the layout.</param>
		/// <param name="frame">The <see cref="Rectangle"/> within which the layout should be rendered. The layout
		/// is positioned by the <see cref="Rectangle.Top"/> and <see cref="Rectangle.Left"/> members and rendered so that it does not exceed
		/// <see cref="Rectangle.Width"/>. If the layout is taller then <see cref="Rectangle.Height"/>, then it
		/// will be clipped accordingly when rendered.<param>
		/// <param name="insertion">The <see cref="CellInsertionPoint"/> that represents an indicated insertion location in
		/// the current layout editor.</param>
		private void RenderInsertion(Graphics g, Rectangle frame, CellInsertionPoint insertion)
		{
			if (insertion.IsBetweenRows)
			{
				RenderInsertionBetweenRows(g, frame, insertion.RowIndex);
			}
			else
			{
				RenderInsertionBetweenCells(g, frame, insertion.RowIndex, insertion.CellIndex);
			}
		}

		/// <summary>
		/// Renders the indication of an insertion point between two <see cref="LayoutRow"/>s with the specified index.
		/// </summary>
		/// <remarks>
		/// The two <see cref="LayoutRow"/>s in question could be rendered as potentially different numbers
		/// of <see cref="VisualRow"/>s. It is not of particular consequence precisely which one of the
		/// <see cref="VisualRows"/> we choose to base the render-position off of; the first one will be used.
		/// </remarks>
		private void RenderInsertionBetweenRows(Graphics g, Rectangle frame, int rowIndex)
		{
			// An empty layout has no visual rows, so the insertion bar is drawn at the top of the frame.
			if (_visualRows.Length == 0)
			{
				VisualLayoutPaint.DrawHorizonalInsertionBar(g, new Point(frame.Left, frame.Top), frame.Width);
				return;
			}

			var lastRow = _visualRows.Last();

			// If we're to insert before, and the insertion index is greater than the row index of the last
			// visual row we have, then just draw the insertion bar after that last row.
			if (rowIndex > lastRow.LayoutRow.Index)
			{
				VisualLayoutPaint.DrawHorizonalInsertionBar(g, new Point(frame.Left, frame.Top + lastRow.Top + lastRow.Height), frame.Width);
			}
			else
			{
				// First throws if no visual row belongs to the given layout row index, which
				// includes any empty layout row since it produces no visual row.
				var visualRowOpt = _visualRows.First(r => r.LayoutRow.Index == rowIndex);
				VisualLayoutPaint.DrawHorizonalInsertionBar(g, new Point(frame.Left, frame.Top + visualRowOpt.Top), frame.Width);
			}
		}

		/// <summary>
		/// Renders the indication of an insertion point between two <see cref="InstructionBase"/>s with the specified
		/// indices, contained within the <see cref="LayoutRow"/> with the specified index.
		/// </summary>
		/// <remarks>
		/// If the specified instruction index is equal to the number of instructions in that <see cref="LayoutRow"/>,
		/// then the insertion point will be to the right of the last instruction in that row.
		/// </remarks>
		private void RenderInsertionBetweenCells(Graphics g, Rectangle frame, int rowIndex, int cellIndex)
		{
			// The row index is used both as an array index into the layout rows and as
			// LayoutRow.Index below, so the two must agree.
			var row = _layoutRows[rowIndex];

			if (cellIndex == row.InstructionCount)
			{
				// We're to insert after the last instruction in the row
				var visualRow = _visualRows.Last(r => r.LayoutRow.Index == rowIndex);

				// The bar is placed at the right edge of the frame on the last visual row of that
				// layout row, since that is where the row's final cell ends.
				VisualLayoutPaint.DrawVerticalInsertionBar(g, new Point(frame.Right, visualRow.Top + frame.Top), visualRow.Height);
			}
			else
			{
				// We're to insert before a cell somewhere, just identity it as we would normally.
				var cell = GetCell(rowIndex, cellIndex);
				VisualLayoutPaint.DrawVerticalInsertionBar(g, new Point(cell.Left + frame.Left, frame.Top + cell.Parent.Top), cell.Parent.Height);
			}
		}

		private VisualCell GetCell(int rowIndex, int cellIndex)
		{
			// A layout row may span several visual rows; the visual row holding the cell is found
			// by its start offset, so a cell index past the row's instructions throws.
			return _visualRows
				.Where(r => r.LayoutRow.Index == rowIndex)								// Make sure the VisualRow represents the correct LayoutRow
				.First(r => r.ContainsLayoutRowInstructionIndex(cellIndex))     // Make sure the VisualRow actually contains the instruction with the specified index
				.GetCellForLayoutRowInstructionIndex(cellIndex);                // Retrieve the cell for that particular instruction
		}

		private VisualRow RowForCell(VisualCell cell)
		{
			return cell.Parent;
		}

		private CellInsertionPoint InsertionPointAfterLastRow()
		{
			return CellInsertionPoint.AfterRow(_visualRows.Last().LayoutRow);
		}

		private CellInsertionPoint InsertionPointBeforeFirstRow()
		{
			return CellInsertionPoint.BeforeRow(_visualRows.First().LayoutRow);
		}

		private CellInsertionPoint InsertionPointForCell(VisualCell cell, Point p, InstructionBase draggedInstructionOrNull, int wantedColumns)
		{
			var visualRow = RowForCell(cell);

			// The drop zones above and below the row take priority over the cell halves, so a
			// point near a row edge always means inserting a new row.
			if (visualRow.GetTopDropZoneRectangle(0, 0).Contains(p))
				return CellInsertionPoint.BeforeRow(visualRow.LayoutRow);
			else if (visualRow.GetBottomDropZoneRectangle(0, 0).Contains(p))
				return CellInsertionPoint.AfterRow(visualRow.LayoutRow);

			// A dragged item can never take more than the full column count.
			wantedColumns = Math.Min(wantedColumns, _columnCount);

			// The dragged instruction is excluded so that moving an item within its own row does
			// not count its own width against the space left.
			int occupiedColumns = visualRow.LayoutRow.Instructions.ExceptElement(draggedInstructionOrNull)
				.Sum(i => i.WantedColumnSpan);

			// Example: 4 columns, 3 occupied by other instructions, wanted 2; only 1 column is
			// free, so the point falls through to inserting a whole row instead.
			if (_columnCount - occupiedColumns >= wantedColumns)
			{
				// We're trying to insert before or after an instruction in a populated row.
				var cellFrame = visualRow.GetCellFrame(0, 0, visualRow.IndexOfCell(cell));
				// The left half of the cell means before it, the right half means after; frames
				// are taken at offset 0 so p must be relative to the layout origin.
				bool isRightSideOfCell = (p.X - cellFrame.Left) >= cellFrame.Width / 2;

				if (isRightSideOfCell)
					return CellInsertionPoint.AfterInstruction(visualRow.LayoutRow, cell.Instruction);
				else
					return CellInsertionPoint.BeforeInstruction(visualRow.LayoutRow, cell.Instruction);
			}

			// We're trying to insert before or after an instruction in an unpopulated row.
			if ((p.Y - visualRow.Top) >= visualRow.Height / 2)
				return CellInsertionPoint.AfterRow(visualRow.LayoutRow);
			else
				return CellInsertionPoint.BeforeRow(visualRow.LayoutRow);
		}

		/// <summary>
		/// Returns the insertion point, if any, for the specified point on this layout.
		/// </summary>
		/// <param name="p">The point.</param>
		/// <param name="draggedInstructionOrNull">An instruction that is currently being dragged. If this is
		/// specified then we don't take into account this instructions current size, since we can ignore its current
		/// space requirements for our calculations.</param>
		/// <param name="wantedColumns">The width we want if the left/right-most cell is to be used to provide
		/// insertion points.</param>
		public CellInsertionPoint InsertionPointAt(Point p, InstructionBase draggedInstructionOrNull, int wantedColumns)
		{
			// An empty layout has no rows to anchor to, so any point gives the one insertion
			// before the first row.
			if (!_visualRows.Any())
				return CellInsertionPoint.BeforeFirstRow();

			var cellAtPoint = CellAtPoint(p);

			if (cellAtPoint == null)
			{
				// Points beside the cells but within the layout height return null, meaning no
				// insertion point.
				if (p.Y > Size.Height)
					return InsertionPointAfterLastRow();
				else if (p.Y < 0)
					return InsertionPointBeforeFirstRow();
			}
			else
			{
				return InsertionPointForCell(cellAtPoint, p, draggedInstructionOrNull, wantedColumns);
			}

			return null;
		}

		/// <summary>
		/// Creates a new layout, where <paramref name="layoutRows"/> has been rendered using
		/// <paramref name="columns"/> column per row, so that the resulting layout fits <paramref name="width"/> pixels.
		/// </summary>
		/// <param name="visualRows">The visual rows that make up this layout.</param>
		/// <param name="layoutRows">The layout rows used to create the <paramref name="visualRows"/>.</param>
		/// <param name="columns">The number of columns that each of these layout rows should be physically divided into.</param>
		/// <param name="width">The width</param>
		private VisualLayout(IEnumerable<VisualRow> visualRows, IEnumerable<LayoutRow> layoutRows, int columns, int width)
		{
			_visualRows = visualRows.ToArray();
			_layoutRows = layoutRows.ToArray();
			_columnCount = columns;

			// Cell frames are stored at offset 0, so lookups through CellAtPoint take points
			// relative to the layout origin.
			foreach (var r in _visualRows)
			{
				int j = 0;
				foreach (var c in r.Cells)
					_cellMap.Add(c, r.GetCellFrame(0, 0, j++));
			}

			// Height is the sum of all visual row heights, matching the running top used in
			// Create.
			_size = new Size(width, _visualRows.Sum(r => r.Height));
		}

		private readonly VisualRow[] _visualRows;
		private readonly LayoutRow[] _layoutRows;
		private readonly Size _size;
		private readonly int _columnCount;

		private readonly FrameMap<VisualCell> _cellMap = new FrameMap<VisualCell>();

		/// <summary>
		/// The <see cref="VisualRow"/>s that contain the rendering data for the layout.
		/// </summary>
		public IEnumerable<VisualRow> VisualRows
		{
			get { return _visualRows; }
		}

		/// <summary>
		/// Gets the <see cref="VisualCell"/> at the given <paramref name="point"/> (relative the the current
		/// origin of the layout).
		/// </summary>
		public VisualCell CellAtPoint(Point point)
		{
			return _cellMap.ItemAtPoint(point);
		}

		/// <summary>
		/// The <see cref="Size"/> of the layout.
		/// </summary>
		public Size Size
		{
			get { return _size; }
		}
	}
}
