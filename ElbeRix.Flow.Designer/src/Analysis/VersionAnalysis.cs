/*
 * Builds, for each distinct version id, a record of whether that version is missing, the latest,
 * and committed, by querying the presenter asynchronously one version at a time.
 */
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Analysis
{
	public class VersionDependencyAnalysisContext
	{
		public VersionDependencyAnalysisContext(bool isMissing, bool isLatestVersion, bool isCommitted)
		{
			IsCommitted = isCommitted;
			IsMissing = isMissing;
			IsLatestVersion = isLatestVersion;
		}
		public bool IsMissing { get; }
		public bool IsLatestVersion { get; }
		public bool IsCommitted { get; }
	}

	public class VersionDependencyAnalysisContextFactory
	{
		private readonly IVersionInformationPresenter presenter;

		public VersionDependencyAnalysisContextFactory(IVersionInformationPresenter presenter)
		{
			this.presenter = presenter;
		}

		public async Task<IDictionary<Guid, VersionDependencyAnalysisContext>> CreateVersionContexts(IEnumerable<Guid> versions)
		{
			var result = new Dictionary<Guid, VersionDependencyAnalysisContext>();
			foreach (var version in versions)
			{
				// A repeated id is queried only once and keeps its first result.
				if (result.ContainsKey(version))
					continue;

				// A missing version skips the other two queries and is marked neither latest nor
				// committed.
				if (!await presenter.IsVersionAvailableAsync(version))
				{
					result[version] = new VersionDependencyAnalysisContext(true, isLatestVersion: false, isCommitted: false);
					continue;
				}

				// The two queries are awaited one after the other: latest first, then committed.
				result[version] = new VersionDependencyAnalysisContext(false, await presenter.IsLatestVersionAsync(version),
					await presenter.IsCommittedVersionAsync(version));
			}

			return result;
		}
	}
}
