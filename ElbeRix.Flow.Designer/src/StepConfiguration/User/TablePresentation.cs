/*
 * Describes a table presentation with a prompt, a source variable and a list of column
 * definitions, and is marked obsolete. It always reports a blocking problem asking the user to
 * update it, and it never matches a search.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [Obsolete]
    public class TablePresentation : InstructionBase
    {
        public enum TablePresentationColumnSize
        {
            Small,
            Medium,
            Large,
        }

        public enum ColumnSortingType
        {
            Alphanumeric,
            Numeric
        }

        [Serializable]
        public class ColumnDefinition
        {
            public DesignerLocalizedString Name { get; set; }
            public string Value { get; set; }
            public string Style { get; set; }
            public ColumnSortingType SortingType { get; set; }
            public TablePresentationColumnSize Size { get; set; }
        }

        public DesignerLocalizedString Prompt { get; set; }

        public DesignerVariableUsage Source { get; set; }

        public override int WantedColumnSpan => 4;

        public List<ColumnDefinition> Columns { get; set; }

        /// <summary>
        /// Yields exactly one client type, WindowsCE, on which this instruction is unsupported.
        /// </summary>
        public override IEnumerable<ClientTypes> NonSupportedClients
        {
            get
            { 
                yield return ClientTypes.WindowsCE;
            }
        }

        /// <summary>
        /// Ignores every input except parent and yields exactly one blocker, so every instance
        /// reports the same blocking problem regardless of its settings.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            yield return WorkflowProblem.Blocker(
                "Table Presentation controls imported from Flow 5 must be updated. Edit the document and double-click on the user step to update.",
                parent);
        }

        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch match)
        {
            // Always reports no match with a null result, so none of the prompt or column text is
            // searchable.
            match = null;
            return false;
        }
    }
}
