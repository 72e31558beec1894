/*
 * Builds a SharedWorkflowHeader from either of two metadata sources: a server object's application
 * metadata dictionary or an engine WorkflowMetadata object. In both cases the identity and version
 * come from the caller, not from the metadata.
 */
namespace ElbeRix.Flow.Designer.Presenter.Extensions
{
    using System;
    using ElbeRix.Flow.Communication.DC;
    using ElbeRix.Flow.Communication.DC.Administration.Branding;
    using ElbeRix.Flow.Communication.DC.Extensions;
    using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
    using ElbeRix.Flow.Engine.Extensions;
    using ElbeRix.Flow.Engine.Model;

    public static class WorkflowMetadataExtensions
    {
        public static SharedWorkflowHeader ToSharedWorkflowHeader(this SharedFlowServerObjectMetaData serverObjectMetaData, SharedTheme activeTheme, Guid workflowId, Guid workflowVersion)
        {
            // Each dictionary key is checked first, so an absent entry gives an empty
            // multilanguage string instead of a KeyNotFoundException.
            SharedMultilanguageString title = serverObjectMetaData.ApplicationMetaData.ContainsKey("ApplicationName")
                                                  ? serverObjectMetaData.ApplicationMetaData["ApplicationName"].FromSimpleString()
                                                  : new SharedMultilanguageString();

            SharedMultilanguageString description = serverObjectMetaData.ApplicationMetaData.ContainsKey("ApplicationShortDescription")
                                                  ? serverObjectMetaData.ApplicationMetaData["ApplicationShortDescription"].FromSimpleString()
                                                  : new SharedMultilanguageString();

            int colorIndex = serverObjectMetaData.GetBackgroundColorIndex();

            // The colour index from the metadata is turned into a hex code from the active theme,
            // so the header carries a colour string rather than an index.
            string themeColor = activeTheme.HexCodeForIndexOrFirstOrEmpty(colorIndex);

            // A missing icon entry gives an empty identifier.
            string iconIdentifier = serverObjectMetaData.ApplicationMetaData.ContainsKey("IconStringName") ? serverObjectMetaData.ApplicationMetaData["IconStringName"] : string.Empty;

            return new SharedWorkflowHeader
                   {
                       Title = title, Description = description, ThemeColor = themeColor, IconIdentifier = iconIdentifier, Identity = workflowId, Version = workflowVersion
                   };
        }

        public static SharedWorkflowHeader ToSharedWorkflowHeader(
            this WorkflowMetadata self,
            Guid workflowId,
            Guid workflowVersion)
        {

            // The theme colour and icon are taken as stored; only the title and description need
            // converting to multilanguage strings.
            return new SharedWorkflowHeader
                   {
                       Title = self.Title.ToMultiLanguageString(),
                       Description = self.Description.ToMultiLanguageString(),
                       ThemeColor = self.ThemeColor,
                       IconIdentifier = self.IconIdentifier,
                       Identity = workflowId,
                       Version = workflowVersion
                   };
        }
    }
}
