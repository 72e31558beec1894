/*
 * Keeps a user step's display settings, item templates and exits. The exits are the step's only
 * connections, so Exits, AllConnections and Disconnect all read or change one list. At run time,
 * CreateInstance builds one item from each template, in template order, and hands them to a new
 * UserStepInstance. GetNamesOfUsedVariables reports the variables those items write to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A step the user does: its items (made from the item templates) take the user's input, and
    /// the user leaves it by one of its exits.
    /// </summary>
    public class UserStep : WorkflowStep
    {
        /// <summary>
        /// Connect appends to this list and Disconnect removes from it, and both Exits and
        /// AllConnections expose it without a copy.
        /// </summary>
        private readonly List<UserStepExit> exits = new List<UserStepExit>();

        public UserStep(Workflow workflow, Guid identity, IEnumerable<DataNode> dataNodes, bool allowReloading, bool allowAutoForward, int autoForwardDelay,
            TemplateString autoForwardTemplate, bool preventUserBack, bool allowDependentControls, UserStepSouvenirTemplate souvenir,
            InteractionItemTemplate[] itemTemplates)
            : base(workflow, identity, dataNodes)
        {
            AllowReloading = allowReloading;
            AllowAutoForward = allowAutoForward;
            AutoForwardDelay = autoForwardDelay;
            AutoForwardTemplate = autoForwardTemplate;
            PreventUserBack = preventUserBack;
            AllowDependentControls = allowDependentControls;
            Souvenir = souvenir;
            // A null array becomes an empty one, so the Select calls below never meet null.
            ItemTemplates = itemTemplates ?? new InteractionItemTemplate[0];
        }

        public bool AllowReloading { get; }
        public bool AllowAutoForward { get; }
        public int AutoForwardDelay { get; }
        public TemplateString AutoForwardTemplate { get; }
        public bool PreventUserBack { get; }
        public bool AllowDependentControls { get; }
        public UserStepSouvenirTemplate Souvenir { get; }
        public IReadOnlyList<InteractionItemTemplate> ItemTemplates { get; }

        /// <summary>
        /// In the order they were connected (the compiler connects them by priority).
        /// </summary>
        public IReadOnlyList<UserStepExit> Exits => exits;

        public void Connect(WorkflowStep target, LocalizedTemplateString text, string condition, bool isDefault, bool isAlwaysEnabled)
        {
            // Null text becomes LocalizedTemplateString.Empty, so a button text is never null. The
            // condition is stored as given. Nothing checks for duplicates, so connecting the same
            // target twice makes two exits.
            exits.Add(new UserStepExit(target, text ?? LocalizedTemplateString.Empty, condition, isDefault, isAlwaysEnabled));
        }

        public override IEnumerable<Connection> AllConnections => exits;

        public override void Disconnect(Connection connection)
        {
            // The as-cast turns a connection of another kind into null, which List.Remove does not
            // find, so such a call changes nothing. Only the first matching exit is removed.
            exits.Remove(connection as UserStepExit);
        }

        public override IEnumerable<string> GetNamesOfUsedVariables()
        {
            // Skips items with a null or empty target name. A name written by two items is
            // returned twice.
            return ItemTemplates.Select(t => t.TargetVariableName).Where(n => !string.IsNullOrEmpty(n));
        }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            // ToList builds every item at once, and each call builds fresh items from the same
            // templates.
            return new UserStepInstance(this, ItemTemplates.Select(t => t.CreateItem(trinkets, runtimeContext)).ToList());
        }
    }
}
