/*
 * Immutable record of one app version: app and version ids, version number, comment, timestamp,
 * the user id and name, the asset versions it references, and whether it is committed. Every value
 * is set through the single constructor and exposed as a get-only property.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class VersionData
    {
        public VersionData(Guid appId, Guid versionId, string versionNumber, string comment,
            DateTimeOffset timestamp, Guid userId, string userName,
            IReadOnlyCollection<VersionReference> assets,
            bool isCommitted)
        {
            AppId = appId;
            VersionId = versionId;
            VersionNumber = versionNumber;
            Comment = comment;
            Timestamp = timestamp;
            UserId = userId;
            UserName = userName;
            Assets = assets;
            IsCommitted = isCommitted;
        }

        public Guid AppId { get; }
        public Guid VersionId { get; }
        public string VersionNumber { get; }
        public string Comment { get; }
        public DateTimeOffset Timestamp { get; }
        public Guid UserId { get; }
        public string UserName { get; }
        /// <summary>
        /// Stored as given, so anyone else holding that collection shares it.
        /// </summary>
        public IReadOnlyCollection<VersionReference> Assets { get; }
        public bool IsCommitted { get; }
    }
}
