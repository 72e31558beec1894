/*
 * Describes a script step: its script text, language version and result variable; each run goes
 * through a ScriptedStepInstance made here.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// Runs a script in the engine (script language ScriptVersion) and keeps its result in
    /// TargetVariableName.
    /// </summary>
    public class ScriptStep : SingleConnectionStep
    {
        public ScriptStep(Workflow workflow, Guid identity, string script, string targetVariableName, int scriptVersion, IEnumerable<DataNode> dataNodes)
            : base(workflow, identity, dataNodes)
        {
            // A null script becomes the empty string, so the instance always has text to run.
            Script = script ?? string.Empty;
            TargetVariableName = targetVariableName;
            ScriptVersion = scriptVersion;
        }

        public string Script { get; }
        public string TargetVariableName { get; }
        public int ScriptVersion { get; }

        public override IEnumerable<string> GetNamesOfUsedVariables()
        {
            // Yielded without a check, so a null or empty TargetVariableName still appears in the
            // list of used variables.
            yield return TargetVariableName;
        }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new ScriptedStepInstance(this);
        }
    }
}
