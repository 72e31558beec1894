using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Communication.DC.Extensions
{

    /// <summary>
    /// Named entries of an object's application meta data.
    /// </summary>
    public static partial class SharedFlowServerObjectMetaDataExtensions
    {
        private const string ApplicationShortNameKey = "ApplicationShortName";
        private const string ProcessIdTemplateKey = "ProcessIdTemplate";

        public static string GetApplicationShortNameOrNull(this SharedFlowServerObjectMetaData metaData)
        {
            return Get(metaData, ApplicationShortNameKey);
        }

        public static void SetApplicationShortName(this SharedFlowServerObjectMetaData metaData, string value)
        {
            metaData.ApplicationMetaData[ApplicationShortNameKey] = value;
        }

        public static string GetProcessIdTemplateOrNull(this SharedFlowServerObjectMetaData metaData)
        {
            return Get(metaData, ProcessIdTemplateKey);
        }

        public static void SetProcessIdTemplate(this SharedFlowServerObjectMetaData metaData, string value)
        {
            metaData.ApplicationMetaData[ProcessIdTemplateKey] = value;
        }

        /// <summary>
    /// Older objects name their background colour itself ("BackgroundColor"); the designer keeps
    /// an index into its colour list ("BackgroundColorIndex"). The colour entry is dropped, and
    /// an object without an index gets the first colour.
    /// </summary>
    public static void ReplaceColorWithColorIndex(this SharedFlowServerObjectMetaData metaData)
    {
        var data = metaData.ApplicationMetaData;
        if (data == null || !data.ContainsKey("BackgroundColor"))
        {
            return;
        }

        data.Remove("BackgroundColor");
        if (!data.ContainsKey("BackgroundColorIndex"))
        {
            data["BackgroundColorIndex"] = "0";
        }
    }

    /// <summary>
    /// The index of the object's background colour; 0 when none is stored or it is not a
    /// number.
    /// </summary>
    public static int GetBackgroundColorIndex(this SharedFlowServerObjectMetaData metaData)
    {
        int index;
        return int.TryParse(Get(metaData, "BackgroundColorIndex"), out index) ? index : 0;
    }

    private static string Get(SharedFlowServerObjectMetaData metaData, string key)
        {
            string value = null;
            return metaData?.ApplicationMetaData != null && metaData.ApplicationMetaData.TryGetValue(key, out value) ? value : null;
        }
    }
}
