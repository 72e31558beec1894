/*
 * Contract for the app editor's presenter: saving design, runtime and task data together with
 * type, component-usage and error metadata (force defaults to false), committing with a message,
 * reporting head version, last save and current etag, and refreshing or listing available
 * components and variables.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface IAppEditorPresenter
    {
        Task Save(string parameterType, string resultType, IEnumerable<ComponentUsage> componentUsages, int numberOfErrors, bool isInbox, bool hasSuitcase, string data,
            string executionData, string tasksData, bool force = false);

        Task Commit(string commitMessage);
        bool IsReadOnly();

        string HeadVersionNumber { get; }
        DateTimeOffset LastSaveTime { get; }
        UserInfo LastSaveUser { get; }
        VersionData VersionDataOrNull { get; }
        FlowAppReference AppReference { get; }
        string CurrentEtag { get; }
        Task RefreshComponents();
        Task RefreshVariables();
        Task<IReadOnlyCollection<Asset>> GetAvailableComponents();
    }
}
