using System;
using ElbeRix.Flow.Communication.DC.Extensions;

namespace ElbeRix.Flow.Client.Admin
{
    public partial class WorkflowAdminSession
    {
        /// <summary>
        /// A description of the object's application (descriptionKey names its metadata entry, such
        /// as "ApplicationShortDescription") in the language, else its first text; empty when the
        /// object or the entry is missing.
        /// </summary>
        public string GetWorkflowDefaultDescriptionOrEmpty(Guid serverObjectIdentifier, string languageCode, string descriptionKey)
        {
            var metaData = this.GetServerObjectOrNull(serverObjectIdentifier)?.MetaData;
            string description;
            return metaData?.ApplicationMetaData != null && descriptionKey != null && metaData.ApplicationMetaData.TryGetValue(descriptionKey, out description) && description != null
                ? description.FromSimpleString().LanguageOrFirstOrEmptyValue(languageCode)
                : string.Empty;
        }
    }
}
