/*
 * Configures a camera input that stores a captured file as a record variable named by Target, with
 * a localized prompt and a reload strategy. The record has a binary data member and a text
 * filename member, and TargetType reports Record to match. The input asks for a column span of 4
 * and lists Windows CE as an unsupported client. Search tries the prompt before the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using System.ServiceModel;
using ElbeRix.Framework;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [ElbeRix.Framework.FriendlyName("Camera Input")]
    [HelpKeyword("flow-studio/applications/workflow/user-step/camera-input")]
    [XmlType("InputImage")]
    public class CameraInputInstruction : InputInstructionBase, IInstructionWithPrompt
    {
        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Prompt { get; set; }

        [UnlocalizedCategory("Reloading")]
        [ElbeRix.Framework.FriendlyName("Reload behavior")]
        public ReloadStrategy ReloadStrategy { get; set; }

        public override int WantedColumnSpan
        {
            get
            {
                return 4;
            }
        }

        public override IEnumerable<ClientTypes> NonSupportedClients
        {
            get
            {
                yield return ClientTypes.WindowsCE;
            }
        }

        /// <summary>
        /// Yields exactly one variable, a record whose member names come from RecordVariable's file
        /// record constants. Its shape must stay consistent with the Record reported by TargetType.
        /// </summary>
        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            WorkflowVariable[] items = new WorkflowVariable[2]
            {
        SimpleVariable.Binary(RecordVariable.FileRecordDataMember),
        SimpleVariable.Text(RecordVariable.FileRecordFilenameMember)
            };
            yield return new RecordVariable(Target, items);
        }

        internal override WorkflowVariable.VariableType TargetType
        {
            get
            {
                return WorkflowVariable.VariableType.Record;
            }
        }

        /// <summary>
        /// The prompt is matched first; the base class is searched only if the prompt does not
        /// match.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(Prompt, searchTerm, out matchingText))
                return true;
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
