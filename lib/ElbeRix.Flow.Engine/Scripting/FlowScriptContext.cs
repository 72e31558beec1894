namespace ElbeRix.Flow.Engine.Scripting
{
    /// <summary>
    /// The versions of the script language the scripts of a workflow are written in.
    /// </summary>
    public static class FlowScriptContext
    {
        /// <summary>
        /// The script language of Engine.Scripting2.
        /// </summary>
        public const int LatestVersion = 2;
    }
}
