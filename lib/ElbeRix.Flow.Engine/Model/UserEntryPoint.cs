using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// The start of a workflow that a user runs: the roles that may start it and the record type
    /// of the parameters it starts with.
    /// </summary>
    public class UserEntryPoint : WorkflowEntryPoint
    {
        public UserEntryPoint(Workflow workflow)
            : base(workflow)
        {
            Roles = new List<string>();
        }

        public UserEntryPoint(Workflow workflow, Guid identity, IEnumerable<string> roles, IComplexContents parameterType, bool isAnalysis)
            : base(workflow, identity)
        {
            Roles = (roles ?? Enumerable.Empty<string>()).ToList();
            ParameterType = parameterType;
            IsAnalysis = isAnalysis;
        }

        public IReadOnlyList<string> Roles { get; }

        /// <summary>
        /// The record type of the start parameters; null when none was given.
        /// </summary>
        public IComplexContents ParameterType { get; }

        public bool IsAnalysis { get; }
    }
}
