/*
 * Serializable instance rule, Multiple or Single, with explicit values 0 and 1 that must stay
 * fixed.
 */
using System;

namespace ElbeRix.Flow.Designer
{
    [Serializable]
    public enum WorkflowInstanceRule
    {
        Multiple = 0,
        Single = 1,
    }
}
