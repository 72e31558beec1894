namespace ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid
{
    /// <summary>
    /// A grid column with the columns it depends on (see GridInstruction.GetWriteOrderOrThrow).
    /// </summary>
    internal class ColumnDependencies<TColumn, TDependencies>
    {
        public ColumnDependencies(TColumn column, TDependencies dependencies)
        {
            Column = column;
            Dependencies = dependencies;
        }

        public TColumn Column { get; }

        public TDependencies Dependencies { get; }
    }
}
