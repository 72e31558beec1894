/*
 * Builds an admin session over an in-memory FlowServerRepository and offers helpers that add
 * folders and workflows directly to that repository. Because the session and the helpers share one
 * repository, tests add content here and then reload the session to see it.
 */
using System;
using System.Collections.Generic;
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Designer.Model.Tests
{
    /// <summary>
    /// A session with the in-memory stand-in server, and helpers that put content on it.
    /// </summary>
    internal sealed class TestServer
    {
        public TestServer()
        {
            this.Repository = new FlowServerRepository();
            // Reaches Repository through a FlowServerContact named "test", signed in as "tester".
            this.Session = new AdminSession(new FlowSession(new FlowServerContact("test", this.Repository), "tester"));
        }

        public FlowServerRepository Repository { get; }

        public AdminSession Session { get; }

        /// <summary>
        /// The folder's parent defaults to Guid.Empty. The folder is added to the repository and
        /// returned, so a test can read its generated identifier.
        /// </summary>
        public SharedFlowServerFolder Folder(string name, Guid parent = default(Guid))
        {
            var folder = new SharedFlowServerFolder(Guid.NewGuid(), name, parent);
            this.Repository.ServerFolders.Add(folder);
            return folder;
        }

        /// <summary>
        /// Each workflow gets exactly one committed version, numbered 1, with TotalVersionCount 1.
        /// </summary>
        public SharedFlowServerObject Workflow(string name, Guid folder = default(Guid), ServerObjectType type = ServerObjectType.Workflow)
        {
            var identifier = Guid.NewGuid();
            var serverObject = new SharedFlowServerObject
            {
                Identifier = identifier,
                MetaData = new SharedFlowServerObjectMetaData { Name = name, Type = type, FolderIdentifier = folder },
                Versions = new List<SharedFlowServerObjectVersion>
                {
                    new SharedFlowServerObjectVersion
                    {
                        // The version repeats its object's identifier, which links the two.
                        ServerObjectIdentifier = identifier,
                        VersionIdentifier = Guid.NewGuid(),
                        VersionNumber = 1,
                        State = ServerObjectVersionState.Committed,
                    },
                },
                TotalVersionCount = 1,
            };
            this.Repository.ServerObjects.Add(serverObject);
            return serverObject;
        }
    }
}
