/*
 * Describes where a new cell can go in a grid of layout rows: either a gap between rows, given by
 * the index of the row it precedes, or a gap inside a row, given by row and cell position.
 * Instances come only from the static factories and compare by value, so separately built points
 * for the same gap are equal.
 */
namespace ElbeRix.Flow.Designer.Layout {
    internal class CellInsertionPoint {
        private enum InsertionPointType {
            BetweenRows,
            BetweenCells
        }
        private InsertionPointType Type { get; set; }
        public int RowIndex { get; private set; }
        public int CellIndex { get; private set; }

        public static CellInsertionPoint BeforeFirstRow() {
            // A CellIndex of -1 marks a between-rows point, which has no cell position.
            return new CellInsertionPoint(InsertionPointType.BetweenRows, 0, -1);
        }

        public static CellInsertionPoint BeforeRow(LayoutRow row) {
            return new CellInsertionPoint(InsertionPointType.BetweenRows, row.Index, -1);
        }

        public static CellInsertionPoint AfterRow(LayoutRow row) {
            // For row 2 this gives RowIndex 3, the same point as BeforeRow of row 3, so the two
            // compare equal.
            return new CellInsertionPoint(InsertionPointType.BetweenRows, row.Index + 1, -1);
        }

        public static CellInsertionPoint AfterInstruction(LayoutRow row, StepConfiguration.User.InstructionBase instruction) {
            // For an instruction at cell 1, CellIndex is 2, the gap right after it.
            return new CellInsertionPoint(InsertionPointType.BetweenCells, row.Index, row.IndexOf(instruction) + 1);
        }

        public static CellInsertionPoint BeforeInstruction(LayoutRow row, StepConfiguration.User.InstructionBase instruction) {
            return new CellInsertionPoint(InsertionPointType.BetweenCells, row.Index, row.IndexOf(instruction));
        }

        private CellInsertionPoint(InsertionPointType type, int rowIndex, int cellIndex) {
            Type = type;
            RowIndex = rowIndex;
            CellIndex = cellIndex;
        }

        public static bool operator ==(CellInsertionPoint a, CellInsertionPoint b) {
            if (ReferenceEquals(a, b)) return true;
            // The object casts make these null tests use reference comparison instead of calling
            // this operator again.
            if (((object)a == null) || ((object)b == null)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(CellInsertionPoint a, CellInsertionPoint b) {
            return !(a == b);
        }

        public override bool Equals(object obj) {
            if (!(obj is CellInsertionPoint)) return false;
            var other = (CellInsertionPoint)obj;
            return other.Type == Type && other.RowIndex == RowIndex && other.CellIndex == CellIndex;
        }

        public override string ToString() {
            return Type.ToString() + ", " + RowIndex.ToString() + ", " + CellIndex.ToString();
        }

        public override int GetHashCode() {
            // Equal points always hash alike. Different points can collide, since the fields are
            // XORed together.
            return ((int)Type) ^ RowIndex ^ CellIndex;
        }

        public bool IsBetweenRows {
            get {
                return Type == InsertionPointType.BetweenRows;
            }
        }

        public bool IsBetweenCells {
            get {
                return Type == InsertionPointType.BetweenCells;
            }
        }
    }
}
