namespace ElbeRix.Flow.Connector.Database
{
    /// <summary>
    /// The settings of one database task as stored in its XML: the SQL code, the default value of
    /// a single value query, the iterator of a looped script and the run-as user.
    /// </summary>
    public class DatabaseTaskConfig
    {
        public string Code { get; set; }
        public bool DefaultValueCbChecked { get; set; }
        public string DefaultValue { get; set; }
        public string Iterator { get; set; }
        public string RunAs { get; set; }
    }
}
