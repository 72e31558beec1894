/*
 * Configures a user-step input that offers two options. Each option has localized display text and
 * a template-string value. There is also a template default value, a reload merge strategy, and
 * the XML type name YesNoQuestion for storage. FindProblems validates the base class, then both
 * option texts, then each value template and the default, and tags every problem with the property
 * it came from. SearchForText tries the option texts and values, then the default, before
 * deferring to the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Scripting;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    [Framework.FriendlyName("Binary Option Input")]
    [HelpKeyword("flow-studio/applications/workflow/user-step/binary-option-input")]
    [XmlType(TypeName = "YesNoQuestion")]
    public class BinaryOptionInstruction : InputInstructionBase
    {
        [UnlocalizedCategory("Appearance")]
        [Framework.FriendlyName("Option 1 Text")]
        public DesignerLocalizedString Option1Text { get; set; }

        [UnlocalizedCategory("Appearance")]
        [Framework.FriendlyName("Option 2 Text")]
        public DesignerLocalizedString Option2Text { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [Framework.FriendlyName("Option 1 Value")]
        [EditAsTemplateString]
        public string Option1Value { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [Framework.FriendlyName("Option 2 Value")]
        [EditAsTemplateString]
        public string Option2Value { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [Framework.FriendlyName("Refuse Option 1")]
        public bool RefuseNegativeAnswer { get; set; }

        [UnlocalizedCategory("Behaviour")]
        [Framework.FriendlyName("Default Value")]
        [EditAsTemplateString]
        public string DefaultValue { get; set; }

        [UnlocalizedCategory("Reloading")]
        [Framework.FriendlyName("Merge behavior")]
        public ReloadMergeStrategy ReloadMergeStrategy { get; set; }

        /// <summary>
        /// An iterator, so nothing is checked until the caller enumerates the result. Problems are
        /// yielded in property order, and each problem is attributed to a named property so it can
        /// point back to that property.
        /// </summary>
        public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
        {
            // Problems from the base class are attributed to ConditionToHideTemplate.
            foreach (WorkflowProblem b in base.FindProblems(variableSpace, parent, modules))
                yield return b.ToInstructionProblem(this, "ConditionToHideTemplate");
            // The localized option texts go through TemplateStringAnalysis, while the value
            // properties below are parsed as FlowTextTemplate.
            foreach (WorkflowProblem c in TemplateStringAnalysis.FindProblems(this.Option1Text, variableSpace, modules, parent, true))
                yield return c.ToInstructionProblem(this, "Option1Text");
            foreach (WorkflowProblem d in TemplateStringAnalysis.FindProblems(this.Option2Text, variableSpace, modules, parent, true))
                yield return d.ToInstructionProblem(this, "Option2Text");
            // The values are passed to Parse as stored, without any null substitution.
            foreach (WorkflowProblem e in FlowTextTemplate.Parse(Option1Value).FindProblems(variableSpace, modules, parent))
                yield return e.ToInstructionProblem(this, "Option1Value");
            foreach (WorkflowProblem f in FlowTextTemplate.Parse(Option2Value).FindProblems(variableSpace, modules, parent))
                yield return f.ToInstructionProblem(this, "Option2Value");
            foreach (WorkflowProblem g in FlowTextTemplate.Parse(DefaultValue).FindProblems(variableSpace, modules, parent))
                yield return g.ToInstructionProblem(this, "DefaultValue");
        }

        /// <summary>
        /// The first property that matches returns its match, so option 1 text takes precedence
        /// over option 1 value and so on. The base search runs only when none of these properties
        /// match.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(Option1Text, searchTerm, out matchingText))
                return true;
            if (WorkflowSearch.TryMatchString(Option1Value, searchTerm, out matchingText))
                return true;
            if (DesignerWorkflowSearch.TryMatchString(Option2Text, searchTerm, out matchingText))
                return true;
            if (WorkflowSearch.TryMatchString(Option2Value, searchTerm, out matchingText))
                return true;
            if (WorkflowSearch.TryMatchString(DefaultValue, searchTerm, out matchingText))
                return true;
            return base.SearchForText(searchTerm, out matchingText);
        }
    }
}
