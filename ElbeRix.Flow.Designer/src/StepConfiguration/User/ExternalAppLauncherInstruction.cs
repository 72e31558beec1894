/*
 * Describes a user step that launches an external app through per-platform URIs and shows texts
 * before and after the launch. Its result is one record variable named by Target, with one field
 * per callback key. Problem checking runs the base checks, then template analysis of the title,
 * the three URIs and the four texts. Text search walks the same fields in the same order and stops
 * at the first hit. The step reports Windows CE and web clients as not supported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Search;
using Engine.Scripting2;
using ElbeRix.Flow.Designer.Analysis;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [FriendlyName("External App Launcher")]
    [HelpKeyword("flow-studio/applications/workflow/user-step/external-app-launcher")]
    [XmlType(TypeName = "ExternalAppLauncher")]
    public class ExternalAppLauncherInstruction : InputInstructionBase
    {
        [UnlocalizedCategory("Appearance")]
        [EditAsTemplateString]
        [FriendlyName("Pre Large Text")]
        public DesignerLocalizedString PreLargeText { get; set; }

        [UnlocalizedCategory("Appearance")]
        [EditAsTemplateString]
        [FriendlyName("Pre Small Text")]
        public DesignerLocalizedString PreSmallText { get; set; }

        [UnlocalizedCategory("Appearance")]
        [EditAsTemplateString]
        [FriendlyName("Post Large Text")]
        public DesignerLocalizedString PostLargeText { get; set; }

        [UnlocalizedCategory("Appearance")]
        [EditAsTemplateString]
        [FriendlyName("Post Small Text")]
        public DesignerLocalizedString PostSmallText { get; set; }

        /// <summary>
        /// The category name starts with two tab characters, which sets it apart from the plain
        /// "Appearance" category above.
        /// </summary>
        [UnlocalizedCategory("\t\tAppearance")]
        [FriendlyName("Icon")]
        public string IconString { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Auto Run")]
        public bool AutoRun { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Allow Empty")]
        public bool AllowEmpty { get; set; }

        /// <summary>
        /// This step always asks for a column span of 4.
        /// </summary>
        public override int WantedColumnSpan => 4;

        [UnlocalizedCategory("Behaviour")]
        [FriendlyName("Allow Multiple Runs")]
        public bool AllowMultipleInvokes { get; set; }

        /// <summary>
        /// Unlike the other localized strings here, the title starts as an empty instance rather
        /// than null, and it has no category attribute.
        /// </summary>
        [EditAsTemplateString]
        public DesignerLocalizedString Title { get; set; } = new DesignerLocalizedString();

        [UnlocalizedCategory("Configuration")]
        [EditAsTemplateString]
        [FriendlyName("Android URI")]
        public DesignerLocalizedString AndroidURI { get; set; }

        [UnlocalizedCategory("Configuration")]
        [EditAsTemplateString]
        [FriendlyName("iOS URI")]
        public DesignerLocalizedString IosURI { get; set; }

        [UnlocalizedCategory("Configuration")]
        [EditAsTemplateString]
        [FriendlyName("Universal Windows URI")]
        public DesignerLocalizedString UwpURI { get; set; }

        /// <summary>
        /// Each key becomes a field of the record variable yielded by GetYieldedVariables. The list
        /// starts empty, not null.
        /// </summary>
        [UnlocalizedCategory("Configuration")]
        [FriendlyName("External App Callback Keys")]
        [Browsable(true)]
        public List<string> ExternalAppCallbackKeys { get; set; } = new List<string>();

        [UnlocalizedCategory("Configuration")]
        [FriendlyName("External App Input Variables")]
        [Browsable(true)]
        public SerializableWorkflowVariableCollection ExternalAppInputVariableCollection { get; set; } = new SerializableWorkflowVariableCollection();

        [UnlocalizedCategory("Reloading")]
        [FriendlyName("Reload behavior")]
        public ReloadStrategy ReloadStrategy { get; set; }

        /// <summary>
        /// A record type, which matches the RecordVariable that GetYieldedVariables yields.
        /// </summary>
        internal override WorkflowVariable.VariableType TargetType => WorkflowVariable.VariableType.Record;

        /// <summary>
        /// Yields exactly one record variable, named Target, with one field per callback key.
        /// </summary>
        internal override IEnumerable<WorkflowVariable> GetYieldedVariables(IVariableSpace variableSpace)
        {
            yield return new RecordVariable(Target, ExternalAppCallbackKeys);
        }

        /// <summary>
        /// Each problem is tagged with the name of the property it came from. Base problems are
        /// attributed to ConditionToHideTemplate. The order of the checks is the order in which
        /// problems are reported.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            foreach (var problem in base.FindProblems(variableSpace, parent, modules))
            {
                yield return problem.ToInstructionProblem(this, nameof(ConditionToHideTemplate));
            }

            // The title, the three URIs and the four texts are each analysed the same way, with
            // the last argument set to true.
            foreach (var problem in TemplateStringAnalysis.FindProblems(Title, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(Title));
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(AndroidURI, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(AndroidURI));
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(IosURI, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(IosURI));
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(UwpURI, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(UwpURI));
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(PreLargeText, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(PreLargeText));
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(PreSmallText, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(PreSmallText));
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(PostLargeText, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(PostLargeText));
            }

            foreach (var problem in TemplateStringAnalysis.FindProblems(PostSmallText, variableSpace, modules, parent, true))
            {
                yield return problem.ToInstructionProblem(this, nameof(PostSmallText));
            }
        }

        /// <summary>
        /// Checks the title, then the Android, iOS and Windows URIs, then the pre and post texts,
        /// and stops at the first match. If none match, the base instruction is searched.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(this.Title, searchTerm, out matchingText))
                return true;
            if (DesignerWorkflowSearch.TryMatchString(this.AndroidURI, searchTerm, out matchingText))
                return true;
            if (DesignerWorkflowSearch.TryMatchString(this.IosURI, searchTerm, out matchingText))
                return true;
            if (DesignerWorkflowSearch.TryMatchString(this.UwpURI, searchTerm, out matchingText))
                return true;
            if (DesignerWorkflowSearch.TryMatchString(this.PreLargeText, searchTerm, out matchingText))
                return true;
            if (DesignerWorkflowSearch.TryMatchString(this.PreSmallText, searchTerm, out matchingText))
                return true;
            if (DesignerWorkflowSearch.TryMatchString(this.PostLargeText, searchTerm, out matchingText))
                return true;
            if (DesignerWorkflowSearch.TryMatchString(this.PostSmallText, searchTerm, out matchingText))
                return true;

            return base.SearchForText(searchTerm, out matchingText);
        }

        /// <summary>
        /// A new array is created on each read. Web and Windows CE clients are listed as
        /// unsupported for this step.
        /// </summary>
        public override IEnumerable<ClientTypes> NonSupportedClients => new []{ClientTypes.WindowsCE, ClientTypes.Web};
    }
}
