/*
 * Immutable identity of one opened app, component or module: its organisation, optional package,
 * item id, version and branch, plus whether it was opened for editing. WithAppVersion copies all
 * of it with a new version, and Commit uses this to follow the new head.
 */
using System;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public sealed class FlowAppReference : IEquatable<FlowAppReference>
    {
        public FlowAppReference(bool edit, Guid orgId, IMaybe<Guid> packageId, Guid appId, Guid appVersion, Guid branch, ItemType type)
        {
            Edit = edit;
            OrgId = orgId;
            PackageId = packageId;
            AppId = appId;
            AppVersion = appVersion;
            Branch = branch;
            Type = type;
        }

        public FlowAppReference WithAppVersion(Guid newVersion)
        {
            return new FlowAppReference(Edit, OrgId, PackageId, AppId, newVersion, Branch, Type);
        }

        public bool Edit { get; }

        public Guid OrgId { get; }
        
        public IMaybe<Guid> PackageId { get; }

        public Guid AppId { get; }

        public Guid AppVersion { get; }

        public Guid Branch { get; }

        public ItemType Type { get; }

        public bool IsComponent => Type == ItemType.Component;

        public bool IsModule => Type == ItemType.Module;

        public enum ItemType
        {
            App,
            Component,
            Module
        }

        /// <summary>
        /// PackageId is left out of both the hash and Equals, so two references that differ only in
        /// package compare equal; because both agree, dictionary lookups stay consistent.
        /// </summary>
        public override int GetHashCode()
        {
            return OrgId.GetHashCode() ^ AppId.GetHashCode() ^ AppVersion.GetHashCode() ^
                   Branch.GetHashCode() ^ Edit.GetHashCode() ^ Type.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as FlowAppReference;
            return other != null && Equals(other);
        }

        public bool Equals(FlowAppReference other)
        {
            // Edit is part of equality, so the editable and the read-only reference to the same
            // version are different keys.
            return other.OrgId == OrgId && other.AppId == AppId && other.AppVersion == AppVersion &&
                   other.Branch == Branch && other.Edit == Edit && other.Type == Type;
        }
    }
}
