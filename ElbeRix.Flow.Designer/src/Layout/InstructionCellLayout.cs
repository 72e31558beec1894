/*
 * Keeps the editor's instructions as an ordered list of rows, each row holding its own ordered
 * list of instructions. The container owns the rows, and each row keeps a reference back to it so
 * it can report its own position. An instruction is inserted in one of two ways: as a new
 * single-instruction row between existing rows, or at a cell position inside an existing row.
 * Removing the last instruction of a row drops the whole row, so RemoveInstruction never leaves an
 * empty row behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Layout
{
    public class LayoutRow
    {
        private readonly List<InstructionBase> _instructions;
        readonly LayoutRowContainer _container;

        internal LayoutRow(IEnumerable<InstructionBase> instructions, LayoutRowContainer container)
        {
            // ToList builds the row's own list, so later Insert and Remove calls do not touch the
            // caller's sequence.
            _instructions = instructions.ToList();
            _container = container;
        }

        /// <summary>
        /// Found by a linear search of the container, which gives -1 once the row has been removed
        /// from it.
        /// </summary>
        public int Index => _container.IndexOf(this);
        public int IndexOf(InstructionBase instruction)
        {
            return _instructions.IndexOf(instruction);
        }

        public IEnumerable<InstructionBase> Instructions => _instructions;

        public void Remove(InstructionBase instruction)
        {
            _instructions.Remove(instruction);
        }

        public int InstructionCount =>_instructions.Count;

        public void Insert(int index, InstructionBase instruction)
        {   
            _instructions.Insert(index,instruction);
        }
    }

    class LayoutRowContainer
    {
        public IEnumerable<LayoutRow> Rows => _rows;
        public int Count => _rows.Count;
        public LayoutRow InsertBefore(LayoutRow other, IEnumerable<InstructionBase> instructions)
        {
            var row = new LayoutRow(instructions, this);
            _rows.Insert(_rows.IndexOf(other), row);
            return row;

        }

        public void Insert(InstructionBase instruction, CellInsertionPoint insertion)
        {
            // RowIndex 0 between rows puts a new row above all others; otherwise CellIndex is the
            // slot inside the existing row at RowIndex.
            if (insertion.IsBetweenRows)
                _rows.Insert(insertion.RowIndex, new LayoutRow(instruction.Yield(), this));
            else
                _rows[insertion.RowIndex].Insert(insertion.CellIndex, instruction);
        }

        public int IndexOf(LayoutRow row)
        {
            return _rows.IndexOf(row);
        }

        public LayoutRow InsertAfter(LayoutRow other, IEnumerable<InstructionBase> instructions)
        {
            var row = new LayoutRow(instructions, this);
            // If other is not in the container, IndexOf gives -1, so the new row goes in at index
            // 0.
            _rows.Insert(_rows.IndexOf(other) + 1, row);
            return row;

        }

        public void RemoveInstruction(InstructionBase instruction)
        {
            // Throws InvalidOperationException when no row contains the instruction.
            var row = _rows.First(r => r.Instructions.Contains(instruction));
            if (row.InstructionCount == 1)
            {
                _rows.Remove(row);
            }
            else
            {
                row.Remove(instruction);
            }
        }

        readonly List<LayoutRow> _rows = new List<LayoutRow>();
        public LayoutRow Append(IEnumerable<InstructionBase> instructions)
        {
            var row = new LayoutRow(instructions, this);
            _rows.Add(row);
            return row;
        }

    }
}
