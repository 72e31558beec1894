/*
 * Declares the operations a workflow document uses on server objects and their versions. Naming,
 * metadata and fragment lookups return at once. Starting, loading, saving, reverting and
 * committing versions are asynchronous, as is reloading server objects.
 */
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using System;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
	public interface IWorkflowDocumentPresenter
	{
		string GetDisplayName(Guid objectIdentifier);

		Guid GetCreatedVersionIdentifier(Guid objectIdentifier);

		Task<Guid> StartNewVersionFromLatestAsync(Guid identifier);

		Task<string> GetVersionDataAsync(Guid versionIdentifier);

		Task<Guid> GetObjectIdentifierAsync(Guid versionIdentifier);

		Task<string> GetVersionInformationAsync(Guid versionIdentifier);

		Task<Guid> RevertCurrentVersionAsync(Guid objectIdentifier, Guid versionIdentifier, bool openLatestVersion);

		Task<Guid> SaveVersionContentAsync(SharedFlowServerVersionData versionData);

		/// <summary>
		/// The bool lets a caller leave out the reload of server objects when committing, and
		/// ReloadOnlyServerObjects can perform that reload as a separate call.
		/// </summary>
		Task<bool> CommitCurrentVersionAsync(Guid versionIdentifier, string message, bool reloadServerObjects);

		SharedFlowServerObject GetServerObject(Guid serverObjectIdentifier);

		bool IsFragment(Guid objectIdentifier);

		SharedFlowServerObjectMetaData GetMetaData(Guid objectIdentifier);

		Task ReloadOnlyServerObjects();
	}
}
