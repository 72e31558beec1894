namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// How a scanned barcode is matched to a list row: against all columns, or only the listed match columns.
    /// </summary>
    public enum ListSelectionScanStrategy
    {
        SearchAllColumns,
        SearchSpecificColumns
    }
}
