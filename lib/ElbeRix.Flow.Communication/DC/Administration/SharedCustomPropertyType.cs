namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// What a custom property holds: a text, a list of texts, a table with named columns, or a
    /// flow variable value.
    /// </summary>
    public enum SharedCustomPropertyType
    {
        String,
        StringTable,
        Table,
        FlowVariable
    }
}
