namespace ElbeRix.Flow.Engine.Scripting
{
    /// <summary>
    /// The syntaxes of the script language, numbered as the ScriptVersion that steps and template
    /// strings store (<see cref="FlowScriptContext.LatestVersion"/> is the newest).
    /// </summary>
    public enum FlowScriptVersion
    {
        /// <summary>
        /// The older FlowScript: blocks are keyword-delimited (IF … THEN … END), the syntax
        /// Engine.Scripting2.Compat reads.
        /// </summary>
        Flow6 = 1,

        /// <summary>
        /// The Engine.Scripting2 syntax: blocks are wrapped in braces.
        /// </summary>
        Scripting2 = FlowScriptContext.LatestVersion,

        Current = Scripting2
    }
}
