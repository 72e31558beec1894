/*
 * Defines a designer step that shows files from a table source and can also take uploads. The
 * upload mode decides what the step yields and whether it is read-only. Single mode yields one
 * record holding a binary file-data member and a text file-name member. None and Multiple yield a
 * table with those same columns. Changing the mode raises a target-type change so dependents see
 * the new shape. Validation checks, in order, base problems, the prompt template, the suffix list
 * and the data source; the source check only runs when a source is set.
 */
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Xml.Serialization;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [FriendlyName("File Gallery")]
    [XmlType(TypeName = "FileBox")]
    [HelpKeyword("flow-studio/applications/workflow/user-step/file-gallery")]

    public class FileGalleryInstruction : InputInstructionBase, IInstructionWithPrompt
    {
        /// <summary>
        /// Starts at None, so a newly created step uploads nothing and reports itself as read-only
        /// until a mode is chosen.
        /// </summary>
        FileBoxUploadMode mode = FileBoxUploadMode.None;

        public enum FileBoxUploadMode
        {
            None,
            Single,
            Multiple,
        }

        /// <summary>
        /// Only None counts as read-only; both Single and Multiple make the step accept input.
        /// </summary>
        public override bool IsReadOnly => Mode == FileBoxUploadMode.None;

        [DependentControl]
        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Prompt { get; set; }

        [Browsable(false)]
        public DesignerVariableUsage Source { get; set; }

        [VariableOrExpression]
        [IsDataSetReference(true)]
        [UnlocalizedCategory("Data Source")]
        [FriendlyName("Source")]
        [DependentControl]
        public VariableOrExpression SourceReference { get; set; }

        [IsDataSetColumn(true, nameof(SourceReference))]
        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Group rows by")]
        public string GroupFieldId { get; set; }

        [UnlocalizedCategory("Appearance")]
        [FriendlyName("Collapse")]
        public bool AutoShow { get; set; }

        public override int WantedColumnSpan => 4;

        [Browsable(false)]
        public bool AllowAddFiles
        {
            // Write-only bridge from a boolean flag: true maps to Multiple, false to None. There
            // is no way to map back to Single, and the assignment goes through Mode, so the
            // type-change notification still fires.
            set => Mode = value ? FileBoxUploadMode.Multiple : FileBoxUploadMode.None;
        }

        [UnlocalizedCategory("Uploading")]
        [FriendlyName("Uploads")]
        public FileBoxUploadMode Mode
        {
            get => mode;
            set
            {
                mode = value;
                // Fires on every assignment, even when the value is unchanged, because TargetType
                // is derived from Mode.
                OnTargetTypeChanged();
            }
        }

        [UnlocalizedCategory("Uploading")]
        [FriendlyName("Allowed File Endings")]
        public string AllowedUploadFileSuffixes { get; set; }

        [UnlocalizedCategory("Uploading")]
        [FriendlyName("Target Image Size")]
        [ToolTipText("File sizing only applies to image files.")]
        public ImageSizeMode ImageSize
        {
            get => selectedImageSize;
            set => selectedImageSize = value;
        }
        private ImageSizeMode selectedImageSize;

        [UnlocalizedCategory("Reloading")]
        [FriendlyName("Reload behavior")]
        public ReloadStrategy ReloadStrategy { get; set; }

        /// <summary>
        /// Single gives Record; None and Multiple both give Table, so even a read-only gallery
        /// declares a table target.
        /// </summary>
        internal override WorkflowVariable.VariableType TargetType
        {
            get
            {
                if (Mode == FileBoxUploadMode.Single)
                    return WorkflowVariable.VariableType.Record;
                else
                    return WorkflowVariable.VariableType.Table;
            }
        }

        /// <summary>
        /// Exactly one variable is yielded, named by Target, and both branches share the same two
        /// column definitions so record and table shapes match.
        /// </summary>
        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            var dataColumns = new[]
            {
                SimpleVariable.Binary(RecordVariable.FileRecordDataMember),
                SimpleVariable.Text(RecordVariable.FileRecordFilenameMember)
            };

            if (Mode == FileBoxUploadMode.Single)
            {
                yield return new RecordVariable(Target, dataColumns);
            }
            else
            {
                yield return new TableVariable(Target, dataColumns);
            }
        }

        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            // Problems from the base class are attached to ConditionToHideTemplate rather than to
            // the step as a whole.
            foreach (var problem in base.FindProblems(variableSpace, parent, modules))
            {
                yield return problem.ToInstructionProblem(this, nameof(ConditionToHideTemplate));
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(Prompt, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(Prompt));
            }


            // Each entry must be only letters or digits after the splitting rules in
            // IndividualAllowedSuffixes. For example, "jpg, .png" passes, while "tar.gz" fails on
            // its inner dot. An empty entry from "jpg,,png" passes, because All is true on an
            // empty string.
            if (IndividualAllowedSuffixes().Any(s => !s.All(char.IsLetterOrDigit)))
            {
                yield return WorkflowProblem.Blocker("File name suffix list must be a comma-separated list of valid suffixes.", parent)
                    .ToInstructionProblem(this, nameof(AllowedUploadFileSuffixes));
            }

            // Analyze SourceReference if set, otherwise fall back to Source
            var sourceTable = Actually.No<TableVariable>();

            // With neither the new nor the legacy source set, source checking stops here, so a
            // gallery without a source yields no source problems.
            if (Source == null && SourceReference == null)
            {
                yield break;
            }

            // Check what type of reference we have
            if (SourceReference == null)
            {
                // Legacy: use Source directly
                if (!variableSpace.CanResolve(Source, true))
                {
                    // Problems on the legacy Source path are still attached to SourceReference,
                    // the property the user can see.
                    yield return WorkflowProblem.Blocker("Cannot resolve the source expression", parent).ToInstructionProblem(this, nameof(SourceReference));
                    yield break;
                }

                // Resolve returns null when the variable resolves to something other than a table,
                // which gets the separate "sequence of records" message.
                var legacyResolved = variableSpace.Resolve<TableVariable>(Source);
                if (legacyResolved == null)
                {
                    yield return WorkflowProblem.Blocker("File gallery source must be a sequence of records", parent).ToInstructionProblem(this, nameof(SourceReference));
                    yield break;
                }
                sourceTable = Actually.Yes(legacyResolved);
            }
            else
            {
                // An empty reference is treated like an absent one and ends validation without a
                // problem.
                if (SourceReference.IsEmpty())
                {
                    yield break;
                }

                // Handle different reference types
                if (SourceReference.TryGetExpression(out var expressionText))
                {
                    // Expression - evaluate and check if it's a table
                    var expression = FlowTextTemplate.Parse(expressionText);
                    // The cast gives null both when the expression's type cannot be determined and
                    // when it is not a table, so both cases get the same blocker.
                    var result = expression.TryGetReturnVariableOrNull(variableSpace, modules) as TableVariable;
                    if (result == null)
                    {
                        yield return WorkflowProblem.Blocker("File gallery source must be a sequence of records", parent).ToInstructionProblem(this, nameof(SourceReference));
                        yield break;
                    }
                    sourceTable = Actually.Yes(result);
                }
                else if (SourceReference.TryGetVariableUsage(out var varUsage))
                {
                    // Variable reference
                    if (!variableSpace.CanResolve(varUsage, true))
                    {
                        yield return WorkflowProblem.Blocker("Cannot resolve the source expression", parent).ToInstructionProblem(this, nameof(SourceReference));
                        yield break;
                    }

                    var resolved = variableSpace.Resolve<TableVariable>(varUsage);
                    if (resolved == null)
                    {
                        yield return WorkflowProblem.Blocker("File gallery source must be a sequence of records", parent).ToInstructionProblem(this, nameof(SourceReference));
                        yield break;
                    }
                    sourceTable = Actually.Yes(resolved);
                }
            }

            // Only reached with a resolved table; every failure branch above has already ended the
            // sequence with yield break.
            if (sourceTable.TryGetValue(out var table))
            {
                // See if the correct fields are available
                if (!table.Members.ContainsKey(RecordVariable.FileRecordDataMember) || !table.Members.ContainsKey(RecordVariable.FileRecordFilenameMember))
                {
                    // One blocker covers a missing file-data member, a missing file-name member,
                    // or both.
                    yield return WorkflowProblem.Blocker("File gallery source must contain fields/columns 'data' and 'filename'", parent).ToInstructionProblem(this, nameof(Source));
                }

                // Check the group by field
                if (!string.IsNullOrEmpty(GroupFieldId))
                {
                    // The group field is only checked when one is set. A name the table lacks and
                    // a member that is not a simple value are reported separately, and only the
                    // first that applies is reported.
                    if (!table.Members.ContainsKey(GroupFieldId))
                    {
                        yield return WorkflowProblem.Blocker($"Group field {GroupFieldId} is not a part of data set {SourceReference}", parent).ToInstructionProblem(this, nameof(GroupFieldId));
                    }
                    else if (!table.Members[GroupFieldId].IsSimple())
                    {
                        yield return WorkflowProblem.Blocker($"Group field {GroupFieldId} is not a simple value", parent).ToInstructionProblem(this, nameof(GroupFieldId));
                    }
                }
            }
        }

        /// <summary>
        /// Turns the comma-separated setting into bare suffixes, evaluated lazily. For example, "
        /// .JPG , png,*" gives "JPG" and "png": entries are trimmed, leading dots are removed, case
        /// is kept and "*" entries are dropped. A null or empty setting gives no suffixes.
        /// </summary>
        internal IEnumerable<string> IndividualAllowedSuffixes()
        {
            if (string.IsNullOrEmpty(AllowedUploadFileSuffixes))
            {
                return Enumerable.Empty<string>();
            }

            return AllowedUploadFileSuffixes
                .Split(',')
                .Select(s => s.Trim().TrimStart('.'))
                .Where(s => s != "*");
        }

        /// <summary>
        /// Windows CE clients are excluded from this step.
        /// </summary>
        public override IEnumerable<ClientTypes> NonSupportedClients => new[] { ClientTypes.WindowsCE };

        /// <summary>
        /// Checks the prompt, then the source variable or expression, then the group field, and
        /// falls back to the base search. The first match wins and supplies matchingText.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(Prompt, searchTerm, out matchingText))
            {
                return true;
            }

            if (SourceReference?.Variable?.VariableUsage != null && WorkflowSearch.TryMatchString(SourceReference.Variable.VariableUsage.ToString(), searchTerm, false, true, out matchingText))
                return true;

            if (SourceReference?.Expression != null && WorkflowSearch.TryMatchString(SourceReference.Expression, searchTerm, false, true, out matchingText))
                return true;

            if (WorkflowSearch.TryMatchString(GroupFieldId, searchTerm, out matchingText))
            {
                return true;
            }

            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
