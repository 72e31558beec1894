/*
 * Declares asynchronous yes-or-no checks on a single version, each keyed by its Guid identifier.
 */
using System;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
	public interface IVersionInformationPresenter
	{
		Task<bool> IsVersionAvailableAsync(Guid versionIdentifier);

		Task<bool> IsLatestVersionAsync(Guid versionIdentifier);

		Task<bool> IsCommittedVersionAsync(Guid versionIdentifier);
	}
}
