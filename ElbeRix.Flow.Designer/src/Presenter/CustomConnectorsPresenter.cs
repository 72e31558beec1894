/*
 * Keeps custom connectors in an in-memory list seeded with two sample entries. It offers get, add
 * and delete operations, each of which runs its work on a thread-pool task. None of the three
 * calls the session. All of them read or change the same list instance, so changes last only for
 * the presenter's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.CustomConnectors;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Presenter
{
	public class CustomConnectorsPresenter : CoreOperationBasePresenter
	{
		/// <summary>
		/// Species is the value that deletion matches on when finding an entry.
		/// </summary>
		private List<SharedCustomConnector> CustomConnectors { get; } = new List<SharedCustomConnector>() {
													new SharedCustomConnector() { Species = "custom 1", DisplayName = "custom 1 connector", AssemblyName = "custom 1" },
													new SharedCustomConnector() { Species = "custom 2", DisplayName = "custom 2 connector", AssemblyName = "custom 2" }
		};

		public CustomConnectorsPresenter(AdminSession session) : base(session)
		{
		}

		/// <summary>
		/// Returns the live list itself rather than a copy, so later additions and deletions also
		/// appear in a list that was already handed out.
		/// </summary>
		public Task<List<SharedCustomConnector>> GetAllCustomConnectors()
		{
			return Task.Run(() =>
			{
				return CustomConnectors;
			});
		}

		public Task AddOrUpdateCustomConnector(CustomConnectorDetailsModel customConnectorDetails)
		{
			return Task.Run(() =>
			{
				// Only new entries are handled. For an existing connector the task completes
				// without changing anything.
				if (customConnectorDetails.IsNew)
				{
					CustomConnectors.Add(new SharedCustomConnector() {
							Species = customConnectorDetails.Species,
							DisplayName = customConnectorDetails.DisplayName,
							AssemblyName = customConnectorDetails.AssemblyName
						});
					return;
				}
			});
		}

		public Task DeleteCustomConnector(SharedCustomConnector sharedCustomConnector)
		{
			return Task.Run(() =>
			{
				// Only the first connector whose Species matches is removed. If no connector
				// matches, the call does nothing.
				SharedCustomConnector customConnectorResult = CustomConnectors.FirstOrDefault(c => c.Species == sharedCustomConnector.Species);
				if (customConnectorResult != null)
				{
					CustomConnectors.Remove(customConnectorResult);
				}
			});
		}


		/// <summary>
		/// Opening an object version is not supported by this presenter, so this override always
		/// throws.
		/// </summary>
		protected override void PerformOpenObjectVersion(Guid objectIdentifier, Guid versionIdentifier, string name, int versionNumber, Task<string> dataLoadTask)
		{
			throw new ProgrammerSanityException("Morgan said this would't be calld.");
		}
	}
}
