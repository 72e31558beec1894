using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Client.Admin
{
    /// <summary>
    /// Scheduling machine workflows and starting them by hand.
    /// </summary>
    public partial class WorkflowAdminSession
    {
        /// <summary>
        /// The object's schedule, or null when it has none.
        /// </summary>
        public SharedFlowServerObjectScheduleConfiguration GetScheduleConfiguration(Guid serverObjectIdentifier)
        {
            lock (this.repository.ScheduleConfigurations)
            {
                SharedFlowServerObjectScheduleConfiguration configuration;
                return this.repository.ScheduleConfigurations.TryGetValue(serverObjectIdentifier, out configuration) ? configuration : null;
            }
        }

        /// <summary>
        /// Stores the schedule and marks the object as scheduled while the schedule is enabled; false
        /// for an unknown object.
        /// </summary>
        public bool SaveScheduleConfiguration(SharedFlowServerObjectScheduleConfiguration configuration)
        {
            var serverObject = this.FromRepository(objects => objects.Find(o => o.Identifier == configuration.ServerObjectIdentifier));
            if (serverObject == null)
            {
                return false;
            }

            lock (this.repository.ScheduleConfigurations)
            {
                this.repository.ScheduleConfigurations[configuration.ServerObjectIdentifier] = configuration;
            }

            serverObject.Scheduled = configuration.Enabled;
            return true;
        }

        /// <summary>
        /// Asks the server to run the machine workflow now as the machine user.
        /// </summary>
        public Task RunMachineFlowAsync(Guid serverObjectIdentifier, string machineUser)
        {
            return Task.Run(() =>
            {
                if (this.FromRepository(objects => objects.Find(o => o.Identifier == serverObjectIdentifier)) == null)
                {
                    throw new InvalidOperationException("The server does not know the workflow " + serverObjectIdentifier + ".");
                }

                lock (this.repository.MachineRuns)
                {
                    this.repository.MachineRuns.Add(new KeyValuePair<Guid, string>(serverObjectIdentifier, machineUser));
                }
            });
        }
    }
}
