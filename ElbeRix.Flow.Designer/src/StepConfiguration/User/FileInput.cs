/*
 * Describes a file upload input step that is kept so stored workflows containing it can still be
 * read, while analysis blocks its use. Its MultipleFiles flag decides both the declared TargetType
 * and the variable it yields: a table of file records when set, a single record otherwise. Both
 * shapes carry the data and filename members. Changing the flag raises the base class's
 * TargetTypeChanged event so listeners can refresh. Problem analysis always reports exactly one
 * blocker, and text search never matches.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Util;
using System.Collections.Generic;
using System;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using Engine.Scripting2;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// This class is deprecated and only exists for backwards compatibility.
    /// </summary>
    [Serializable]
    [Obsolete("We use the FileGallery item instead, but keep this class so that we can upgrade old workflows.")]
    public class FileInput : InputInstructionBase
    {
        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Prompt { get; set; }

        private bool multipleFiles = false;

        [UnlocalizedCategory("File Types")]
        [FriendlyName("Multiple Files")]
        public bool MultipleFiles
        {
            get
            {
                return multipleFiles;
            }
            set
            {
                multipleFiles = value;
                // Fired on every set, even to the same value, because TargetType and the yielded
                // variable both depend on this flag.
                OnTargetTypeChanged();
            }
        }

        [UnlocalizedCategory("File Types")]
        [FriendlyName("Accepted any Type")]
        public bool AcceptAnyType { get; set; }

        [UnlocalizedCategory("File Types")]
        [FriendlyName("Accepted Extensions")]
        public string AcceptedTypes { get; set; }

        public override IEnumerable<ClientTypes> NonSupportedClients
        {
            get
            {
                yield return ClientTypes.PhoneTablet;
                yield return ClientTypes.WindowsCE;
            }
        }

        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            // Both shapes share these two members, so switching MultipleFiles only changes whether
            // one record or many are produced.
            string[] fileMembers = new[] { RecordVariable.FileRecordDataMember, RecordVariable.FileRecordFilenameMember };
            if (MultipleFiles)
            {
                yield return new TableVariable(Target, fileMembers);
            }
            else
            {
                yield return new RecordVariable(Target, fileMembers);
            }
        }

        internal override WorkflowVariable.VariableType TargetType
        {
            get { return MultipleFiles ? WorkflowVariable.VariableType.Rows : WorkflowVariable.VariableType.Row; }
        }

        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules)
        {
            // The blocker is unconditional and the base checks are not run, so a workflow still
            // holding this step cannot pass analysis until the step is replaced.
            yield return WorkflowProblem.Blocker("File Input controls imported from Flow 5 must be updated. Edit the document and double-click on the user step to update.", parent);
        }

        public override bool SearchForText(Framework.Search.SearchCondition searchTerm, out Framework.Search.SearchMatch match)
        {
            match = null;
            return false;
        }
    }
}
