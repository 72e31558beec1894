/*
 * Immutable view of one component, module or app as listed by the component API. It carries the
 * asset's head and latest committed versions, the usages of other components in that committed
 * version, and the input and output types that ComponentValidator compares.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class Asset
    {
        public Asset(string name, Color color, Guid id, Guid? packageId, Guid headVersionId, Guid mainBranchId, Guid? latestCommittedVersionId, string latestCommittedVersionNumber, string latestCommittedMessage, DateTimeOffset latestCommittedTimeStamp, IReadOnlyCollection<ComponentUsage> components, string parameterType, string resultType, bool hasErrors, bool isModule)
        {
            Name = name;
            Color = color;
            Id = id;
            PackageId = packageId;
            HeadVersionId = headVersionId;
            MainBranchId = mainBranchId;
            LatestCommittedVersionId = latestCommittedVersionId;
            LatestCommittedVersionNumber = latestCommittedVersionNumber;
            LatestCommittedMessage = latestCommittedMessage;
            LatestCommittedTimeStamp = latestCommittedTimeStamp;
            Components = components;
            ParameterType = parameterType;
            ResultType = resultType;
            HasErrors = hasErrors;
            IsModule = isModule;
        }

        public string Name { get; }
        public Color Color { get; }
        public Guid Id { get; }
        public Guid? PackageId { get; }

        public Guid HeadVersionId { get; }
        public Guid MainBranchId { get; }

        /// <summary>
        /// Null when the main branch has no committed version; Save then pins usages of this asset
        /// to Guid.Empty.
        /// </summary>
        public Guid? LatestCommittedVersionId { get; }
        public string LatestCommittedVersionNumber { get; }
        public string LatestCommittedMessage { get; }
        /// <summary>
        /// When there is no committed version, this is the local time at which the list was loaded.
        /// </summary>
        public DateTimeOffset LatestCommittedTimeStamp { get; }

        public IReadOnlyCollection<ComponentUsage> Components { get; }
        /// <summary>
        /// ParameterType and ResultType fall back to "{}" when there is no committed version.
        /// </summary>
        public string ParameterType { get; }
        public string ResultType { get; }
        /// <summary>
        /// True only when the head version reports more than zero errors; missing error info gives
        /// false.
        /// </summary>
        public bool HasErrors { get; }
        public bool IsModule { get; }
    }
}
