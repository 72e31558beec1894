/*
 * Turns a flowapp URI into a FlowAppReference. It returns false rather than throwing for anything
 * that is not an absolute URI of that scheme carrying the needed GUID query parameters.
 */
using System;
using ElbeRix.Framework.Util;
using System.Web;

namespace ElbeRix.Flow.Designer.Cloud
{
    public static class FlowAppUrlParser
    {
        private const string Scheme = "flowapp";
        private const string EditPath = "edit";
        private const string ViewPath = "view";
        private const string OrgParam = "org";
        private const string PackageIdParam = "pkgid";
        private const string AppIdParam = "appid";
        private const string ComponentIdParam = "compid";
        private const string ModuleIdParam = "modid";
        private const string AppVersionParam = "appv";
        private const string BranchParam = "branch";

        public static bool TryParse(string candidate, out FlowAppReference result)
        {
            result = null;
            if (!Uri.TryCreate(candidate, UriKind.Absolute, out var uri))
                return false;

            return TryParse(uri, out result);
        }

        private static bool TryParse(Uri uri, out FlowAppReference result)
        {
            result = null;
            if (!uri.Scheme.Equals(Scheme, StringComparison.OrdinalIgnoreCase))
                return false;

            // Only the host edit makes the reference editable; any other host, view included,
            // gives a read-only one.
            bool edit = uri.Host == EditPath;

            // A URI with no query gives an empty collection, and parsing then fails at org.
            var values = HttpUtility.ParseQueryString(uri.Query ?? "");
            
            // A missing parameter reads as null, which Guid.TryParse rejects. As a result org, one
            // item id, appv and branch are all required, while pkgid is optional.
            if (!Guid.TryParse(values[OrgParam], out var org))
                return false;

            IMaybe<Guid> pkgId = Actually.No<Guid>();
            if (Guid.TryParse(values[PackageIdParam], out var pk))
                pkgId = pk.ToSome();
            
            FlowAppReference.ItemType type;
            // The item kind comes from the first of appid, compid and modid that holds a GUID, so
            // a URI carrying both appid and compid opens an app.
            if (Guid.TryParse(values[AppIdParam], out var app))
                type = FlowAppReference.ItemType.App;
            else if (Guid.TryParse(values[ComponentIdParam], out app))
                type = FlowAppReference.ItemType.Component;
            else if(Guid.TryParse(values[ModuleIdParam], out app))
                type = FlowAppReference.ItemType.Module;
            else
                return false;
            
            if (!Guid.TryParse(values[AppVersionParam], out var appVersion))
                return false;

            if (!Guid.TryParse(values[BranchParam], out var branch))
                return false;

            result = new FlowAppReference(edit, org, pkgId, app, appVersion, branch, type);

            return true;
        }
    }
}
