/*
 * Configures an assignment step, where each entry pairs a target variable name with a text
 * template. GetOutput types each entry whose target name is valid: a template made of one
 * expression gets that expression's type, and any other template gets an unknown type. GetOutput
 * also stores its result in CachedOutputVariables, so the cache holds whatever the latest
 * GetOutput call produced. FindProblems checks every entry on its own and joins the results,
 * blocking targets that a local data resource already sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FastColoredTextBoxNS;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Framework.WinForms;
using Elberix.Flow.Studio.Common.Extensions;
using System.Xml.Serialization;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Scripting;
using Newtonsoft.Json;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Parsing;
using BradSmith.Controls;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    [Serializable]
    public class AssignmentConfiguration : IStepConfiguration
    {
        /// <summary>
        /// Expression is parsed as a FlowTextTemplate rather than as a plain expression, so it may
        /// mix literal text with embedded expressions.
        /// </summary>
        [Serializable]
        public class Assignment
        {
            public string TargetVariable { get; set; }
            public string Expression { get; set; }
        }

        /// <summary>
        /// This field is not kept by binary serialization, so after deserialization it stays null
        /// until GetOutput runs again.
        /// </summary>
        [NonSerialized]
        private List<WorkflowVariable> cachedOutput;

        public Assignment[] Assignments { get; set; }

        public WorkflowVariableCollection GetOutput(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components)
        {
            var output = WorkflowVariableCollection.Empty();
            var env = new VariableSpaceEnvironment(variableSpace, modules);
            // When Assignments is null the output is the empty collection, and that empty result
            // is still cached below.
            if (Assignments != null)
            {
                // GetOutputOrNull returns null for invalid target names, and those entries are
                // filtered out, so the output can hold fewer variables than there are assignments.
                output = new WorkflowVariableCollection(
                    Assignments.Select(a => GetOutputOrNull(env, modules, a))
                        .Where(v => v != null));
            }

            // Each call replaces the cache, even when the new result is empty.
            CachedOutputVariables = output.ToList();

            return output;
        }

        public IEnumerable<WorkflowProblem> FindProblems(ImageItem step, IVariableSpace variableSpace, IConnectorProvider connectorProvider, 
            IEnvironment<IModule<Symbol>> modules, IReadOnlyDictionary<Guid, Asset> components, 
            HashSet<string> suitcaseVariableNames, bool isSubworkflow = false)
        {
            // The suitcase variable names passed in here act as the blocked output names for every
            // assignment.
            return (Assignments ?? Enumerable.Empty<Assignment>()).SelectMany(a => FindProblems(a, step, variableSpace, modules, suitcaseVariableNames));
        }

        private IEnumerable<WorkflowProblem> FindProblems(Assignment assignment, ImageItem step, IVariableSpace variableSpace, 
            IEnvironment<IModule<Symbol>> modules, HashSet<string> blockedOutputNames)
        {
            // The checks stop at the first failing rule, in this order: name validity, then a
            // blocked target, then the expression itself.
            if (!WorkflowVariable.IsValidVariableName(assignment.TargetVariable, false))
                return WorkflowProblem.Blocker("Assigned variable '" + assignment.TargetVariable + "' has invalid name", step).Yield();

            // For example, with "Customer" in the blocked set, an assignment targeting "Customer"
            // yields only this blocker, and its expression is not checked.
            if (!string.IsNullOrEmpty(assignment.TargetVariable) && blockedOutputNames.Contains(assignment.TargetVariable))
                return WorkflowProblem.Blocker(
                        "Assigning output variable to '" + assignment.TargetVariable +
                        "' is not allowed as it is set by a local data resource", step)
                    .Yield();

            var templ = FlowTextTemplate.Parse(assignment.Expression);

            // A template that is exactly one expression is checked as an expression, and any other
            // template is checked as a whole template.
            if (templ.IsSingleExpression(out var singleExpr))
                return singleExpr.FindExpressionProblems(variableSpace, modules, step);
            return templ.FindProblems(variableSpace, modules, step);
        }

        private WorkflowVariable GetOutputOrNull(IEnvironment<Symbol> env, IEnvironment<IModule<Symbol>> modules, Assignment ass)
        {
            // This validity check is separate from the one used in FindProblems, and an entry that
            // fails it produces no output variable.
            if (!WorkflowVariable.IsValidName(ass.TargetVariable))
                return null;

            // For a single-expression template, the type checker's type becomes the type of the
            // target variable. Mixed text such as "Hello {name}" falls through to an unknown
            // variable.
            if (FlowTextTemplate.Parse(ass.Expression).IsSingleExpression(out var fse))
            {
                var tau = TypeChecker.Check(fse, env, modules).Type;
                return tau.ToVariable(ass.TargetVariable);
            }

            return SimpleVariable.Unknown(ass.TargetVariable);
        }

        /// <summary>
        /// Other designer code can read this list, but only GetOutput sets it, and it is left out
        /// of XML serialization.
        /// </summary>
        [XmlIgnore]
        internal List<WorkflowVariable> CachedOutputVariables
        {
            get { return cachedOutput; }
            private set { cachedOutput = value; }
        }

        #region Text Search

        /// <summary>
        /// Searches the step for text
        /// </summary>
        /// <param name="searchTerm">The term/text to search</param>
        /// <param name="matchingText">the matching range, or null if no match was found</param>
        /// <returns>true if a match was found, false otherwise</returns>
        public bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            // Each assignment's target name is tried before its expression. The first match
            // returns, so later assignments are not searched.
            foreach (Assignment ass in this.Assignments)
            {
                if (WorkflowSearch.TryMatchString(ass.TargetVariable, searchTerm, true, out matchingText)) return true;

                if (WorkflowSearch.TryMatchString(ass.Expression, searchTerm, out matchingText)) return true;
            }

            matchingText = null;
            return false;
        }
        #endregion
    }
}
