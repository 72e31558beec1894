/*
 * Holds the settings of an assertion step, which are a collection of flow rules and a localized
 * error message. GetOutput turns the rules into one flow-script expression, type-checks it against
 * the current variable space, and then treats it as false. The variables narrowed that way become
 * the step's output. FindProblems joins the problems of the message template with those of the
 * rules, and SearchForText matches the rule expressions before the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FastColoredTextBoxNS;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Rules;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Framework.Search;
using Newtonsoft.Json;
using Elberix.Flow.Studio.Common.Extensions;
using System.Xml.Serialization;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Framework.Util;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Parsing;
using BradSmith.Controls;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    [Serializable]
    public class AssertionConfiguration2 : IStepConfiguration, IMultilanguageStringOwner
    {
        public DesignerLocalizedString ErrorMessage { get; set; }
        public FlowRuleCollection Rules { get; set; }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider,
            IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            // A step with no rules adds no variables, so the type checker is not run.
            if (Rules == null)
                return WorkflowVariableCollection.Empty();

            var env = new VariableSpaceEnvironment(variableSpace, modules);
            // The whole rule collection is checked as the single expression produced by
            // ToFlowScriptExpression, so its text must parse as one expression.
            var exp = ExpressionParser.Instance.ParseExpression(Rules.ToFlowScriptExpression());

            IEnumerable<string> freeVars;

            // The checked expression is taken as false, which gives a new environment and, through
            // freeVars, the names involved. Each such name that the new environment can type
            // becomes an output variable of that type, and names it cannot type are dropped by
            // Choose.
            var newEnv = TypeChecker.Check(exp, env)
                .AssumeFalse(env, out freeVars);

            return new WorkflowVariableCollection(freeVars.Choose(n => newEnv.Get(n).Select(t => t.Type.ToVariable(n))));
        }


        /// <summary>
        /// This is derived from ErrorMessage on each read, so it is left out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<DesignerLocalizedString> AllMultilanguageStrings
        {
            get
            {
                yield return ErrorMessage;
            }
        }
        /// <summary>
        /// A missing message is created for the given languages, while an existing one keeps its
        /// texts and only has its language set adjusted.
        /// </summary>
        public void InitializeAllMultilanguageStrings(IEnumerable<string> languages)
        {
            if (ErrorMessage == null)
                ErrorMessage = new DesignerLocalizedString(languages);
            else
                ErrorMessage.SetLanguages(languages);
        }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, 
            IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            // Problems from the error message template come first, followed by the problems the
            // rule collection reports.
            return TemplateStringAnalysis.FindProblems(ErrorMessage, variableSpace, modules, step, true)
                   .Concat(Rules.FindProblems(variableSpace, modules, step));
        }


        public bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // The rules are matched before the message, and the first match returns, so the
            // message is searched only when no rule expression matches.
            foreach (FlowRule rule in this.Rules.Rules)
            {
                if (WorkflowSearch.TryMatchString(rule.ToFlowScriptExpression(), searchTerm, out matchingText))
                    return true;
            }

            if (DesignerWorkflowSearch.TryMatchString(this.ErrorMessage, searchTerm, out matchingText))
                return true;

            matchingText = null;
            return false;
        }
    }
}
