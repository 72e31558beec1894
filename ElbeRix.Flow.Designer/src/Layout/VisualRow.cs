using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using ElbeRix.Flow.Designer.Layout.Renderers;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout
{
	/// <summary>
	/// Represents a row of instructions in a <see cref="VisualLayout"/>.
	/// </summary>
	internal class VisualRow
	{
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public VisualRow(LayoutRow layoutRow, int startIndex, int count, int top, int width, InstructionRendererFactory rendererFactory)
		{
			var instructions = layoutRow.Instructions.Skip(startIndex).Take(count).ToArray();
			// Every cell gets an equal share of the width, so a row with fewer cells than the
			// column count has wider cells. Integer division drops leftover pixels. A chunk with
			// no instructions would divide by zero here; Create never builds one.
			int cellWidth = width / instructions.Count();

			// Each cell's left edge is its index times the shared width, for example 300 pixels
			// over 3 cells gives 0, 100 and 200.
			_cells =
				(from instr in instructions.Select((instr, index) => new { instr, index })
				 select new VisualCell(instr.instr, rendererFactory, this, cellWidth * instr.index, cellWidth)).ToList();

			_width = width;
			_top = top;
			// Height depends on the cells, so they must be created before this call.
			_height = CalculateHeight();
			_layoutRow = layoutRow;
			_startIndex = startIndex; // We need to know where this visual row starts on the "physical" instruction list.
		}

		/// <summary>
		/// Returns true if this visual layout row contains an instruction at the specified index. This index
		/// takes the instructions on the actual layout row into account.
		/// </summary>
		public bool ContainsLayoutRowInstructionIndex(int index)
		{
			// Indices are positions in the whole layout row; this visual row covers startIndex up
			// to but not including startIndex plus its cell count.
			return index >= _startIndex && index < _startIndex + CellCount;
		}

		/// <summary>
		/// Returns the <see cref="VisualCell"/> for the instruction at the specified index. This index
		/// tkaes the instructions on the actual layout row into account.
		/// </summary>
		public VisualCell GetCellForLayoutRowInstructionIndex(int index)
		{
			// The caller must check ContainsLayoutRowInstructionIndex first; an index outside this
			// row throws.
			return _cells[index - _startIndex];
		}

		private readonly List<VisualCell> _cells;
		private readonly int _top;
		private readonly int _width;
		private readonly int _height;
		private readonly LayoutRow _layoutRow;
		private readonly int _startIndex;

		/// <summary>
		/// Gets the <see cref="LayoutRow"/> that was used as this visual row's dataModel.
		/// </summary>
		public LayoutRow LayoutRow
		{
			get { return _layoutRow; }
		}

		/// <summary>
		/// Gets the vertical offset from the top of the enclosing layout this visual row resides in
		/// to the top of this visual row.
		/// </summary>
		public int Top
		{
			get { return _top; }
		}

		/// <summary>
		/// Gets the height of the tallest cell for this visual row.
		/// </summary>
		public int Height
		{
			get { return _height; }
		}

		/// <summary>
		/// Gets the number of <see cref="VisualCell"/>s owned by this instance.
		/// </summary>
		public int CellCount
		{
			get { return _cells.Count; }
		}

		/// <summary>
		/// Gets the <see cref="VisualCell"/>s owned by this instance.
		/// </summary>
		public IEnumerable<VisualCell> Cells
		{
			get { return _cells; }
		}

		/// <summary>
		/// Gets the index of the specified cell.
		/// </summary>
		public int IndexOfCell(VisualCell cell)
		{
			return _cells.IndexOf(cell);
		}

		private int CalculateHeight()
		{
			if (!Cells.Any())
				return 0;

			return Cells.Select(c => c.Height).Max();
		}

		/// <summary>
		/// Returns the <see cref="Rectangle"/> at the specified index in terms of the offset specified by
		/// <paramref name="xOffset"/> and <paramref name="yOffset"/>.
		/// </summary>
		public Rectangle GetCellFrame(int xOffset, int yOffset, int cellIndex)
		{
			if (cellIndex >= CellCount || cellIndex < 0)
				throw new ArgumentOutOfRangeException("cellIndex");

			// Uses the same integer division as the constructor, so frames match the cells' stored
			// positions.
			int cellWidth = _width / CellCount;
			return new Rectangle(xOffset + (cellIndex * cellWidth), _top + yOffset, cellWidth, _height);
		}

		private bool ContainsInstruction(InstructionBase instr)
		{
			return _cells.Any(c => ReferenceEquals(c.Instruction, instr));
		}

		private int IndexOfInstruction(InstructionBase instr)
		{
			return _cells.FindIndex(c => ReferenceEquals(c.Instruction, instr));
		}

		/// <summary>
		/// Instructs this visual row to render itself using the specified <see cref="Graphics"/> object.
		/// </summary>
		public void Render(Graphics g, int xOffset, int yOffset, InstructionBase selected, ILayoutEditorProblemSource problemSource)
		{
			Cells.Each((cell, i) =>
			{
				Rectangle cellFrame = GetCellFrame(xOffset, yOffset, i);
				// Selection is checked by reference, so an equal but distinct instruction object
				// is not shown as selected.
				VisualLayoutPaint.DrawCellBackground(g, cellFrame, ReferenceEquals(selected, cell.Instruction), problemSource.ProblemsForInstruction(cell.Instruction).Any());
				cell.Render(g, cellFrame);
			});
		}

		/// <summary>
		/// Returns the rectangle that represents the area where an item should be dropped
		/// to appear after the bottom of this layout row in the specified <see cref="LayoutEditorControl"/>.
		/// </summary>
		public Rectangle GetBottomDropZoneRectangle(int xOffset, int yOffset)
		{
			// The zone is centered on the bottom edge, extending DropZoneRadius above it.
			return new Rectangle(xOffset, yOffset + _top + _height - LayoutEditorControl.DropZoneRadius, _width, LayoutEditorControl.DropZoneSize);
		}

		/// <summary>
		/// Returns the rectangle that represents the area where an item should be dropped
		/// to appear before the top of this layout row in the specified <see cref="LayoutEditorControl"/>.
		/// </summary>
		public Rectangle GetTopDropZoneRectangle(int xOffset, int yOffset)
		{
			// The zone is centered on the top edge, so it overlaps the bottom zone of the row
			// above.
			return new Rectangle(xOffset, yOffset + _top - LayoutEditorControl.DropZoneRadius, _width, LayoutEditorControl.DropZoneSize);
		}
	}
}
