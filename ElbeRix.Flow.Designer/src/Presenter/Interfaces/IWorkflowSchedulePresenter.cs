/*
 * Declares asynchronous operations to read and save a server object's schedule configuration and
 * to run a machine flow under a given user name.
 */
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using System;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
	public interface IWorkflowSchedulePresenter
	{
		Task<SharedFlowServerObjectScheduleConfiguration> GetScheduleConfigurationAsync(Guid serverObjectIdentifier);

		Task<bool> SaveScheduleConfigurationAsync(SharedFlowServerObjectScheduleConfiguration config);

		Task RunMachineFlowAsync(Guid serverObjectIdentifier, string machineUser);
	}
}
