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
    /// A switch to another swimlane: the run ends its track here and hands the rest (from the
    /// step this one leads to) over as a deliverable execution for the lane's roles.
    /// </summary>
    public class HandoverStep : SingleConnectionStep
    {
        public HandoverStep(Workflow workflow, IEnumerable<string> roles, bool sendGroupPushNotifications, LocalizedTemplateString groupPushNotification,
            LocalizedTemplateString taskName, TemplateString userOverrideExpression, TemplateString roleOverrideExpression)
            : base(workflow, Enumerable.Empty<DataNode>())
        {
            Roles = (roles ?? Enumerable.Empty<string>()).ToList();
            SendGroupPushNotifications = sendGroupPushNotifications;
            GroupPushNotification = groupPushNotification ?? LocalizedTemplateString.Empty;
            TaskName = taskName ?? LocalizedTemplateString.Empty;
            UserOverrideExpression = userOverrideExpression;
            RoleOverrideExpression = roleOverrideExpression;
        }

        public IReadOnlyList<string> Roles { get; }
        public bool SendGroupPushNotifications { get; }
        public LocalizedTemplateString GroupPushNotification { get; }
        public LocalizedTemplateString TaskName { get; }
        public TemplateString UserOverrideExpression { get; }
        public TemplateString RoleOverrideExpression { get; }

        /// <summary>
        /// True when the lane taken over runs on a machine, not for a user.
        /// </summary>
        public bool HandoverToMachine { get; set; }

        protected override WorkflowStepInstance CreateInstance(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            return new HandoverStepInstance(this);
        }
    }
}
