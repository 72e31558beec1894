namespace ElbeRix.Flow.Connector.Database
{
    /// <summary>
    /// What SqlCodeAnalysis checks: the SQL text, the database it is written for and whether every
    /// selected field needs an alias (queries whose fields become variables).
    /// </summary>
    internal class SqlCodeAnalysisMeta
    {
        public string Text { get; set; }
        public DatabaseType Type { get; set; }
        public bool RequireAliases { get; set; }
    }
}
