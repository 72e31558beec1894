/*
 * Supplies the problems found for a layout editor instruction.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Designer.StepConfiguration.User;

namespace ElbeRix.Flow.Designer.Layout
{
    interface ILayoutEditorProblemSource
    {
        IEnumerable<InstructionProblem> ProblemsForInstruction(InstructionBase instruction);
    }
}
