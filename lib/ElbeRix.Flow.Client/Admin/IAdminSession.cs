/*
 * Groups the subject sessions a designer's administration works through: the flow session,
 * workflow objects, menus, application packages, local subscriptions and environment settings.
 * Each is a read-only property.
 */
namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// A designer's administration session, split by subject.
    /// </summary>
    public interface IAdminSession
    {
        FlowSession FlowSession { get; }

        IWorkflowAdminSession WorkflowAdminSession { get; }

        MenuConfigurationSession MenuConfigurationSession { get; }

        ApplicationPackageConfigurationSession ApplicationPackageConfigurationSession { get; }

        WorkflowSubscriptionSession LocalSubscriptionSession { get; }

        EnvironmentConfigurationSession EnvironmentConfigurationSession { get; }
    }
}
