/*
 * Holds the editable metadata of one flow application for a designer property grid and moves it to
 * and from a server object. Loading goes through the two UpdateProperties overloads and
 * UpdateVersionProperties, which read the string dictionaries ApplicationMetaData and
 * VersionMetaData key by key through SetIfExists. Each key falls back to a default text that is
 * parsed exactly like a stored value. SaveToObject reverses this for the editable values only, so
 * read-only statistics and origin data keep whatever the dictionaries already hold. Clear and a
 * load share the same path and differ in the final EnablePreview value.
 */
using ElbeRix.Framework;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using ElbeRix.Flow.Designer.Model.FilterConverter;
using ElbeRix.Flow.Designer.Util;
using System.Linq;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Designer.Model
{
    /// <summary>
    /// Change notifications go through InvokePropertyChanged from BindableModel. Only the
    /// properties with backing fields raise them from their setters; the auto-properties raise
    /// nothing when set.
    /// </summary>
    public class DesignerMetaDataModel : BindableModel
    {
        private string imageString;
        private string publishedDate;
        private string publishedBy;
        private string latestVersion;
        private bool enablePreview;
        /// <summary>
        /// Starts at -1 and so differs from a loaded object, where a missing BackgroundColorIndex
        /// key yields 0.
        /// </summary>
        private int backgroundColorIndex = -1;

        [Category("Basic Properties"), FriendlyName("Application Name")]
        public SharedMultilanguageString ApplicationName { get; set; }

        [Category("Basic Properties"), FriendlyName("Application Short Name")]
        public string ApplicationShortName { get; set; }

        /// <summary>
        /// Hidden from the grid and computed on each read from ApplicationName in the user's
        /// primary language. Setting ApplicationName raises no notification for this property, so
        /// callers use HeaderLabelChanged to refresh bindings.
        /// </summary>
        [Browsable(false)]
        public string HeaderLabel
        {
            // Throws if ApplicationName is still null, which is the case until a load or Clear has
            // run.
            get { return ApplicationName.LanguageOrFirstOrEmptyValue(UserSettings.Instance.PrimaryLanguageCode); }
        }

        [Category("Basic Properties")]
        [FriendlyName("App. Short Description")]
        public SharedMultilanguageString ApplicationShortDescription { get; set; }

        /// <summary>
        /// Derived from ApplicationShortDescription the same way HeaderLabel is derived from
        /// ApplicationName. It is refreshed only through HeaderDescChanged.
        /// </summary>
        [Browsable(false)]
        public string HeaderDescription
        {
            get { return ApplicationShortDescription.LanguageOrDefaultValue(UserSettings.Instance.PrimaryLanguageCode, "No description yet..."); }
        }

        /// <summary>
        /// Raises the notification for HeaderDescription only. Nothing else in this class calls it,
        /// so the editor of ApplicationShortDescription must.
        /// </summary>
        public void HeaderDescChanged()
        {
            InvokePropertyChanged(new PropertyChangedEventArgs(nameof(HeaderDescription)));
        }

        [Category("Basic Properties"), FriendlyName("App. Long Description")]
        public SharedMultilanguageString ApplicationLongDescription { get; set; }

        /// <summary>
        /// Saved as the list reference itself on the metadata object. Loading copies the incoming
        /// sequence into a new list with ToList.
        /// </summary>
        [Category("Basic Properties"), FriendlyName("Public Variables")]
        public List<SharedPublicPropertyDescription> PublicProperties { get; set; }

        /// <summary>
        /// Stored through SetProcessIdTemplate rather than in ApplicationMetaData. A missing
        /// template loads as an empty string.
        /// </summary>
        [Category("Basic Properties")]
        [FriendlyName("Process Id Template")]
        [ToolTipText("Define public variables to use them in Flow Script")]
        public string ProcessIdTemplate { get; set; }

 

        [Category("Basic Properties")]
        [FriendlyName("Monitored")]
        public bool IsMonitored { get; set; }

        [Category("Basic Properties")]
        [FriendlyName("Force Commit Message")]
        public bool ForceCommitMessage { get; set; }

        /// <summary>
        /// Persisted under the key IconStringName.
        /// </summary>
        [Browsable(false)]
        public string ImageString
        {
            get { return imageString; }
            set
            {
                // Equal values raise no notification. The setters of LatestVersion, PublishedBy,
                // PublishedDate and EnablePreview notify even when the value is unchanged.
                if (imageString != value)
                {
                    imageString = value;
                    InvokePropertyChanged(new PropertyChangedEventArgs(nameof(ImageString)));
                }
            }
        }

        [Category("Basic Properties")]
        [FriendlyName("Offline Resource")]
        [FilterByWorkflowType("Machine")]
        public bool OfflineCapable { get; set; }

        /// <summary>
        /// Written and parsed with the invariant culture. For example, 1.5 is stored as "1.5" even
        /// under a UI culture with a decimal comma, so it reads back unchanged.
        /// </summary>
        [Category("Basic Properties")]
        [FriendlyName("Offline Update Interval (h)")]
        [FilterByWorkflowType("Machine")]
        public double OfflineUpdateInterval { get; set; }

        [Category("Basic Properties")]
        [FriendlyName("Design Language")]
        public string DesignLanguage { get; set; }

        /// <summary>
        /// Carries the model itself as its argument and fires on every set of BackgroundColorIndex,
        /// including the one made during each load.
        /// </summary>
        public event Action<object> BackroundColorIndexChanged;

        [Browsable(false)]
        public int BackgroundColorIndex
        {
            get { return backgroundColorIndex; }
            set
            {
                // Unlike ImageString, this setter does not compare the old and new values and
                // raises no PropertyChanged, only the event above.
                backgroundColorIndex = value;
                BackroundColorIndexChanged?.Invoke(this);
            }
        }

        [ReadOnly(true), Category("Basic Properties"), FriendlyName("Created Date")]
        public string CreatedDate { get; set; }

        [ReadOnly(true), Category("Basic Properties"), FriendlyName("Created by User")]
        public string CreatedByUser { get; set; }

        /// <summary>
        /// Hidden and read-only; filled only from the CreatedByOrg key during a load and never
        /// written back by SaveToObject.
        /// </summary>
        [Browsable(false), ReadOnly(true), Category("Basic Properties"),
            FriendlyName("Created by Org.")]
        public string CreatedByOrg { get; private set; }

        /// <summary>
        /// The private setter means only a load changes this value. Each load raises
        /// PropertyChanged even if the text is the same.
        /// </summary>
        [ReadOnly(true), Category("Basic Properties"), FriendlyName("Latest Version")]
        public string LatestVersion
        {
            get { return latestVersion; }
            private set
            {
                latestVersion = value;
                InvokePropertyChanged(new PropertyChangedEventArgs(nameof(LatestVersion)));
            }
        }

        [ReadOnly(true), Category("Basic Properties"), FriendlyName("Published By")]
        public string PublishedBy
        {
            get { return publishedBy; }
            private set
            {
                publishedBy = value;
                InvokePropertyChanged(new PropertyChangedEventArgs(nameof(PublishedBy)));
            }
        }

        [ReadOnly(true), Category("Basic Properties"), FriendlyName("Published Date")]
        public string PublishedDate
        {
            get { return publishedDate; }
            private set
            {
                publishedDate = value;
                InvokePropertyChanged(new PropertyChangedEventArgs(nameof(PublishedDate)));
            }
        }

        /// <summary>
        /// This Import Information group is filled only by loading and is not written by
        /// SaveToObject, so it survives a save exactly as it was in ApplicationMetaData.
        /// </summary>
        [ReadOnly(true), Category("Import Information"), FriendlyName("Environment Origin")]
        [FilterWhenNoValue]
        public string EnvironmentOrigin { get; private set; }

        [ReadOnly(true), Category("Import Information"), FriendlyName("Origin Flow Version")]
        [FilterWhenNoValue]
        public string OriginFlowVersion { get; private set; }

        [ReadOnly(true), Category("Import Information"), FriendlyName("Origin Workflow Version")]
        [FilterWhenNoValue]
        public string OriginWorkflowVersion { get; private set; }

        /// <summary>
        /// These Flow Store values are read-only in the grid but still have public setters.
        /// SaveToObject writes all of them back under their own property names as keys.
        /// </summary>
        [SpecialEditor]
        [ReadOnly(true), Category("Flow Store Information"), FriendlyName("Flow Store Product ID")]
        [FilterWhenNoValue]
        public string FlowStoreProductId { get; set; }

        [SpecialEditor]
        [ReadOnly(true), Category("Flow Store Information"), FriendlyName("Flow Store Product Version")]
        [FilterWhenNoValue]
        public string FlowStoreProductVersion { get; set; }

        [SpecialEditor]
        [ReadOnly(true), Category("Flow Store Information"), FriendlyName("Published By")]
        [FilterWhenNoValue]
        public string FlowStorePublishedBy { get; set; }

        [SpecialEditor]
        [ReadOnly(true), Link, Category("Flow Store Information"), FriendlyName("Product Link")]
        [FilterWhenNoValue]
        public string FlowStoreProductLink { get; set; }

        /// <summary>
        /// Unlike the other FilterWhenNoValue uses, this one names FlowStoreProductId as its
        /// argument. The value round-trips as "True" or "False", which bool.Parse accepts
        /// regardless of case.
        /// </summary>
        [SpecialEditor]
        [ReadOnly(true), Category("Flow Store Information"), FriendlyName("Supported")]
        [FilterWhenNoValue("FlowStoreProductId")]
        public bool FlowStoreSupported { get; set; }

        [SpecialEditor]
        [ReadOnly(true), Category("Flow Store Information"), FriendlyName("Supported By")]
        [FilterWhenNoValue]
        public string FlowStoreSupportedBy { get; set; }

        [SpecialEditor]
        [ReadOnly(true), Link, Category("Flow Store Information"), FriendlyName("Support Link")]
        [FilterWhenNoValue]
        public string FlowStoreSupportLink { get; set; }

        /// <summary>
        /// Stored as the numeric value of the enum, not its name. For example, a level whose
        /// underlying value is 2 is saved as "2", and Enum.Parse turns "2" back into that value.
        /// </summary>
        [Browsable(false), Category("Flow Home"), FriendlyName("Availability Level")]
        public ApplicationMetaDataListValues.FlowHomeAvailabilityLevel FlowHomeAvailabilityLevel { get; set; }

        /// <summary>
        /// Filled only during a load and never written back.
        /// </summary>
        [Browsable(false), ReadOnly(true), Category("Flow Home"), FriendlyName("Last Uploaded")]
        public string FlowHomeLastUploaded { get; private set; }


        [Browsable(false), Category("Flow Home"), FriendlyName("Tags")]
        public string ProcessTags { get; set; }


        [SpecialEditor, ReadOnly(true), Browsable(false), Category("Process/Customer"), FriendlyName("Customer ID")]
        public string ProcessCustomerId { get; set; }

        [Category("Process/Customer"), FriendlyName("Business Segment")]
        public string ProcessBusinessSegment { get; set; }

        [Category("Process/Customer"), FriendlyName("Process")]
        public string CustomerProcess { get; set; }

        /// <summary>
        /// Parsed with TimeSpan.Parse from the DesignStatTotalDesignTime key. For example,
        /// "1.02:30:00" becomes one day, two hours and thirty minutes, and a missing key gives
        /// zero.
        /// </summary>
        [ReadOnly(true), Category("Design Statistics"), FriendlyName("Total Design Time")]
        public TimeSpan DesignStatTotalDesignTime { get; private set; }

        [Category("Design Statistics"), FriendlyName("Estimated Design Hours")]
        public int EstimatedDesignHours { get; set; }

        [Category("Calculation Data"), FriendlyName("Estimated Baseline Cycle Time (min)")]
        public int EstimatedBaselineCycleTime { get; set; }

        [Category("Calculation Data"), FriendlyName("Estimated Baseline Cycle Cost")]
        public int EstimatedBaselineCycleCost { get; set; }

        [Category("Calculation Data"), FriendlyName("Estimated Baseline Ontime Cost")]
        public int EstimatedBaselineOnetimeCost { get; set; }

        [Category("Calculation Data"), FriendlyName("Labor Cost per Hour")]
        public int LaborCostPerHour { get; set; }

        /// <summary>
        /// The execution statistics in this group are hidden, read-only and filled only on load.
        /// SaveToObject never writes them, so their dictionary entries stay as they were.
        /// </summary>
        [ReadOnly(true), Browsable(false), Category("Execution Stats"), FriendlyName("Average Cycle Time (min)")]
        public int AverageCycleTime { get; private set; }

        [ReadOnly(true), Browsable(false), Category("Execution Stats"), FriendlyName("Start Count Total")]
        public int StartCountTotal { get; private set; }

        [ReadOnly(true), Browsable(false), Category("Execution Stats"), FriendlyName("Start Count per Week")]
        public int StartCountPerWeek { get; private set; }

        [ReadOnly(true), Browsable(false), Category("Execution Stats"), FriendlyName("Participant Count")]
        public int ParticipantCount { get; private set; }

        [ReadOnly(true), Browsable(false), Category("Execution Stats"), FriendlyName("Last Started")]
        public int LastStarted { get; private set; }

        /// <summary>
        /// The Version groups mirror the application-level ones but read and write VersionMetaData
        /// of the version object. They use the same key names, such as PublishedBy and
        /// LaborCostPerHour.
        /// </summary>
        [ReadOnly(true), Category("Version Metadata"), FriendlyName("Published Date")]
        public string VersionPublishedDate { get; private set; }

        [ReadOnly(true), Category("Version Metadata"), FriendlyName("Published By")]
        public string VersionPublishedBy { get; private set; }

        [ReadOnly(true), Category("Version Design Stats"), FriendlyName("Total Design Time")]
        public TimeSpan VersionTotalDesignTime { get; private set; }

        /// <summary>
        /// The five editable version values are the only ones SaveToVersionObject writes.
        /// </summary>
        [Category("Version Design Stats"), FriendlyName("Estimated Design Hours")]
        public int VersionEstimatedDesignHours { get; set; }

        [Category("Version Calculation Data"), FriendlyName("Estimated Baseline Cycle Time (min)")]
        public int VersionEstimatedBaselineCycleTime { get; set; }

        [Category("Version Calculation Data"), FriendlyName("Estimated Baseline Cycle Cost")]
        public int VersionEstimatedBaselineCycleCost { get; set; }

        [Category("Version Calculation Data"), FriendlyName("Estimated Baseline Ontime Cost")]
        public int VersionEstimatedBaselineOnetimeCost { get; set; }

        [Category("Version Calculation Data"), FriendlyName("Labor Cost per Hour")]
        public int VersionLaborCostPerHour { get; set; }

        [ReadOnly(true), Browsable(false), Category("Version Execution Stats"), FriendlyName("Average Cycle Time (min)")]
        public int VersionAverageCycleTime { get; private set; }

        [ReadOnly(true), Browsable(false), Category("Version Execution Stats"), FriendlyName("Start Count Total")]
        public int VersionStartCountTotal { get; private set; }

        [ReadOnly(true), Browsable(false), Category("Version Execution Stats"), FriendlyName("Start Count per Week")]
        public int VersionStartCountPerWeek { get; private set; }

        [ReadOnly(true), Browsable(false), Category("Version Execution Stats"), FriendlyName("Participant Count")]
        public int VersionParticipantCount { get; private set; }

        [ReadOnly(true), Browsable(false), Category("Version Execution Stats"), FriendlyName("Last Started")]
        public int VersionLastStarted { get; private set; }

        /// <summary>
        /// Set to true at the end of every successful UpdateProperties run and to false by Clear
        /// after its own reload.
        /// </summary>
        [Browsable(false)]
        public bool EnablePreview
        {
            get { return enablePreview; }
            set
            {
                enablePreview = value;
                InvokePropertyChanged(new PropertyChangedEventArgs(nameof(EnablePreview)));
            }
        }


        /// <summary>
        /// Needed after changing ApplicationName, since HeaderLabel has no setter of its own to
        /// raise the notification.
        /// </summary>
        public void HeaderLabelChanged()
        {
            InvokePropertyChanged(new PropertyChangedEventArgs(nameof(HeaderLabel)));
        }

        /// <summary>
        /// Reloads from empty metadata, so every property takes its SetIfExists default,
        /// PublicProperties becomes an empty list and the language strings are extended with no
        /// languages. The last step must come after the reload, because UpdateProperties sets
        /// EnablePreview to true.
        /// </summary>
        public void Clear()
        {
            UpdateProperties(new SharedFlowServerObjectMetaData(), null, new List<string>());
            UpdateVersionProperties(new Dictionary<string, string>());
            EnablePreview = false;
        }

        /// <summary>
        /// Passes null as the language list, unlike LoadServerObject. SafeLanguageString then hands
        /// null to FilterAndExtendWithLanguages. Both arguments must be non-null.
        /// </summary>
        public void ResetFromCurrentServerObject(SharedFlowServerObject sharedFlowServerObject, SharedFlowServerObjectVersion sharedFlowServerObjectVersion)
        {
            UpdateProperties(sharedFlowServerObject, sharedFlowServerObjectVersion);
        }

        /// <summary>
        /// Copies the editable values into the server object's metadata and then into the version
        /// object. Indexer assignment adds missing keys and overwrites existing ones. Keys that
        /// this method does not touch keep their old values.
        /// </summary>
        public void SaveToObject(SharedFlowServerObject sharedFlowServerObject,
            SharedFlowServerObjectVersion sharedFlowServerObjectVersion)
        {
            sharedFlowServerObject.MetaData.PublicProperties = PublicProperties;
            sharedFlowServerObject.MetaData.SetApplicationShortName(ApplicationShortName);
            sharedFlowServerObject.MetaData.SetProcessIdTemplate(ProcessIdTemplate);

            // The three multilanguage strings are flattened with ToSimpleString.
            // SafeLanguageString reads them back with FromSimpleString under the same keys.
            sharedFlowServerObject.MetaData.ApplicationMetaData["ApplicationName"] = ApplicationName.ToSimpleString();
            sharedFlowServerObject.MetaData.ApplicationMetaData["ApplicationShortDescription"] = ApplicationShortDescription.ToSimpleString();
            sharedFlowServerObject.MetaData.ApplicationMetaData["ApplicationLongDescription"] =
                ApplicationLongDescription.ToSimpleString();
            // Several keys differ from the property names: OfflineCapable is stored as
            // OfflineResource, IsMonitored as ParticipateInMonitoring and ImageString as
            // IconStringName. UpdateProperties must read the same keys.
            sharedFlowServerObject.MetaData.ApplicationMetaData["OfflineResource"] = OfflineCapable.ToString();
            sharedFlowServerObject.MetaData.ApplicationMetaData["ParticipateInMonitoring"] = IsMonitored.ToString();
            sharedFlowServerObject.MetaData.ApplicationMetaData["ForceCommitMessage"] =
                ForceCommitMessage.ToString();
            sharedFlowServerObject.MetaData.ApplicationMetaData["OfflineUpdateInterval"] = OfflineUpdateInterval.ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObject.MetaData.ApplicationMetaData["DesignLanguage"] = DesignLanguage;
            sharedFlowServerObject.MetaData.ApplicationMetaData["IconStringName"] = ImageString;
            // An unloaded model still holding the initial -1 saves "-1" here.
            sharedFlowServerObject.MetaData.ApplicationMetaData["BackgroundColorIndex"] =
                BackgroundColorIndex.ToString();
            sharedFlowServerObject.MetaData.ApplicationMetaData["FlowStoreProductId"] = FlowStoreProductId;
            sharedFlowServerObject.MetaData.ApplicationMetaData["FlowStoreProductVersion"] = FlowStoreProductVersion;
            sharedFlowServerObject.MetaData.ApplicationMetaData["FlowStorePublishedBy"] = FlowStorePublishedBy;
            sharedFlowServerObject.MetaData.ApplicationMetaData["FlowStoreProductLink"] = FlowStoreProductLink;
            sharedFlowServerObject.MetaData.ApplicationMetaData["FlowStoreSupported"] = FlowStoreSupported.ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObject.MetaData.ApplicationMetaData["FlowStoreSupportedBy"] = FlowStoreSupportedBy;
            sharedFlowServerObject.MetaData.ApplicationMetaData["FlowStoreSupportLink"] = FlowStoreSupportLink;
            // The cast to int makes the stored text a number rather than an enum name. Enum.Parse
            // on load accepts either form.
            sharedFlowServerObject.MetaData.ApplicationMetaData["FlowHomeAvailabilityLevel"] =
                ((int)FlowHomeAvailabilityLevel).ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObject.MetaData.ApplicationMetaData["ProcessCustomerId"] = ProcessCustomerId;
            sharedFlowServerObject.MetaData.ApplicationMetaData["ProcessBusinessSegment"] = ProcessBusinessSegment;
            sharedFlowServerObject.MetaData.ApplicationMetaData["CustomerProcess"] = CustomerProcess;
            sharedFlowServerObject.MetaData.ApplicationMetaData["ProcessTags"] = ProcessTags;
            sharedFlowServerObject.MetaData.ApplicationMetaData["EstimatedDesignHours"] = EstimatedDesignHours.ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObject.MetaData.ApplicationMetaData["EstimatedBaselineCycleTime"] = EstimatedBaselineCycleTime.ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObject.MetaData.ApplicationMetaData["EstimatedBaselineCycleCost"] = EstimatedBaselineCycleCost.ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObject.MetaData.ApplicationMetaData["EstimatedBaselineOnetimeCost"] = EstimatedBaselineOnetimeCost.ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObject.MetaData.ApplicationMetaData["LaborCostPerHour"] = LaborCostPerHour.ToString(CultureInfo.InvariantCulture);

            // The version object must be non-null here. Only its dictionary is created when
            // missing.
            SaveToVersionObject(sharedFlowServerObjectVersion);
        }

        /// <summary>
        /// Writes the version-level editable values under the same key names the application-level
        /// values use. The two dictionaries are distinct, so the names do not collide.
        /// </summary>
        private void SaveToVersionObject(SharedFlowServerObjectVersion sharedFlowServerObjectVersion)
        {
            // A version that has never been saved may carry no dictionary yet. Without this, the
            // indexer writes below would throw.
            if (sharedFlowServerObjectVersion.VersionMetaData == null)
            {
                sharedFlowServerObjectVersion.VersionMetaData = new Dictionary<string, string>();
            }

            sharedFlowServerObjectVersion.VersionMetaData["EstimatedDesignHours"] = VersionEstimatedDesignHours.ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObjectVersion.VersionMetaData["EstimatedBaselineCycleTime"] = VersionEstimatedBaselineCycleTime.ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObjectVersion.VersionMetaData["EstimatedBaselineCycleCost"] = VersionEstimatedBaselineCycleCost.ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObjectVersion.VersionMetaData["EstimatedBaselineOnetimeCost"] = VersionEstimatedBaselineOnetimeCost.ToString(CultureInfo.InvariantCulture);
            sharedFlowServerObjectVersion.VersionMetaData["LaborCostPerHour"] = VersionLaborCostPerHour.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loads with an explicit language list so that the multilanguage strings are filtered and
        /// extended to those codes. The version object must be non-null, though its VersionMetaData
        /// may be null.
        /// </summary>
        internal void LoadServerObject(SharedFlowServerObject serverObject,
            SharedFlowServerObjectVersion versionObject, IReadOnlyList<string> languageCodes)
        {
            UpdateProperties(serverObject.MetaData, serverObject.MetaData.PublicProperties, languageCodes);
            UpdateVersionProperties(versionObject.VersionMetaData);
        }

        /// <summary>
        /// Loads from the current server and version objects without a language list.
        /// </summary>
        private void UpdateProperties(SharedFlowServerObject sharedFlowServerObject,
            SharedFlowServerObjectVersion sharedFlowServerObjectVersion)
        {
            UpdateProperties(sharedFlowServerObject.MetaData, sharedFlowServerObject.MetaData.PublicProperties, null);

            // Dereferences the version object before UpdateVersionProperties can replace a null
            // dictionary, so a null version throws here.
            UpdateVersionProperties(sharedFlowServerObjectVersion.VersionMetaData);
        }

        /// <summary>
        /// Overwrites every loaded property in a fixed order and then enables the preview. If a
        /// stored value fails to parse, for example "abc" for EstimatedDesignHours, the parse
        /// throws. Properties set before that point keep their new values, and EnablePreview is not
        /// changed.
        /// </summary>
        private void UpdateProperties(SharedFlowServerObjectMetaData sharedMetaData,
            IEnumerable<SharedPublicPropertyDescription> publicProperties, IReadOnlyList<string> languageCodesOrNull)
        {
            // The same dictionary feeds both SafeLanguageString, which takes it as
            // IReadOnlyDictionary, and SetIfExists.
            Dictionary<string, string> metaData = sharedMetaData.ApplicationMetaData;

            // The short name and the process id template live outside ApplicationMetaData and are
            // read through their own accessors. A null result becomes an empty string.
            ApplicationShortName = sharedMetaData.GetApplicationShortNameOrNull() ?? string.Empty;
            ProcessIdTemplate = sharedMetaData.GetProcessIdTemplateOrNull() ?? string.Empty;
            // Each call builds a new SharedMultilanguageString, so a missing key still yields a
            // usable object rather than null.
            ApplicationName = SafeLanguageString("ApplicationName", metaData, languageCodesOrNull);
            ApplicationShortDescription = SafeLanguageString("ApplicationShortDescription", metaData, languageCodesOrNull);
            ApplicationLongDescription = SafeLanguageString("ApplicationLongDescription", metaData, languageCodesOrNull);

            // A null sequence becomes an empty list, so PublicProperties is never null after a
            // load.
            PublicProperties = publicProperties?.ToList() ?? new List<SharedPublicPropertyDescription>();

            // Setting ImageString here raises PropertyChanged only if the value changed.
            SetIfExists(metaData, "IconStringName", string.Empty, s => { ImageString = s; });
            SetIfExists(metaData, "ParticipateInMonitoring", "false",
                s => { IsMonitored = bool.Parse(s); });

            SetIfExists(metaData, "ForceCommitMessage", "false",
                s => { ForceCommitMessage = bool.Parse(s); });

            // This assignment always raises BackroundColorIndexChanged, even when the index stays
            // the same.
            SetIfExists(metaData, "BackgroundColorIndex", "0",
                s => { BackgroundColorIndex = int.Parse(s); });

            // The key is CreatedBy, not the property name CreatedByUser.
            SetIfExists(metaData, "CreatedBy", string.Empty,
                s => { CreatedByUser = s; });

            SetIfExists(metaData, "CreatedDate", string.Empty,
                s => { CreatedDate = s; });

            SetIfExists(metaData, "CreatedByOrg", string.Empty,
                s => { CreatedByOrg = s; });

            // LatestVersion, PublishedBy and PublishedDate are read from the application
            // dictionary. The same key names in VersionMetaData feed the Version properties
            // instead.
            SetIfExists(metaData, "LatestVersion", string.Empty,
                s => { LatestVersion = s; });

            SetIfExists(metaData, "PublishedBy", string.Empty,
                s => { PublishedBy = s; });

            SetIfExists(metaData, "PublishedDate", string.Empty,
                s => { PublishedDate = s; });

            SetIfExists(metaData, "DesignLanguage", string.Empty,
                s => { DesignLanguage = s; });

            SetIfExists(metaData, "OfflineResource", "false",
                s => { OfflineCapable = bool.Parse(s); });

            // Paired with the invariant-culture formatting in SaveToObject, so the decimal
            // separator is always a point.
            SetIfExists(metaData, "OfflineUpdateInterval", "0",
                                s => { OfflineUpdateInterval = double.Parse(s, CultureInfo.InvariantCulture); });

            SetIfExists(metaData, "EnvironmentOrigin", string.Empty,
                s => { EnvironmentOrigin = s; });

            SetIfExists(metaData, "OriginFlowVersion", string.Empty,
                s => { OriginFlowVersion = s; });

            SetIfExists(metaData, "OriginWorkflowVersion", string.Empty,
                s => { OriginWorkflowVersion = s; });

            SetIfExists(metaData, "FlowStoreProductId", string.Empty,
                s => { FlowStoreProductId = s; });

            SetIfExists(metaData, "FlowStoreProductVersion", string.Empty,
                s => { FlowStoreProductVersion = s; });

            SetIfExists(metaData, "FlowStorePublishedBy", string.Empty,
                s => { FlowStorePublishedBy = s; });

            SetIfExists(metaData, "FlowStoreProductLink", string.Empty,
                s => { FlowStoreProductLink = s; });

            SetIfExists(metaData, "FlowStoreSupported", "false",
                s => { FlowStoreSupported = bool.Parse(s); });

            SetIfExists(metaData, "FlowStoreSupportedBy", string.Empty,
                s => { FlowStoreSupportedBy = s; });

            SetIfExists(metaData, "FlowStoreSupportLink", string.Empty,
                s => { FlowStoreSupportLink = s; });

            // Parses names as well as digits. A numeric string outside the defined members still
            // succeeds and yields an undefined enum value.
            SetIfExists(metaData, "FlowHomeAvailabilityLevel", "0",
                s => { FlowHomeAvailabilityLevel = (ApplicationMetaDataListValues.FlowHomeAvailabilityLevel)Enum.Parse(typeof(ApplicationMetaDataListValues.FlowHomeAvailabilityLevel), s); });

            SetIfExists(metaData, "FlowHomeLastUploaded", string.Empty,
                s => { FlowHomeLastUploaded = s; });

            SetIfExists(metaData, "ProcessCustomerId", string.Empty,
                s => { ProcessCustomerId = s; });

            SetIfExists(metaData, "ProcessBusinessSegment", string.Empty,
                s => { ProcessBusinessSegment = s; });

            SetIfExists(metaData, "CustomerProcess", string.Empty,
                s => { CustomerProcess = s; });

            SetIfExists(metaData, "ProcessTags", string.Empty,
                s => { ProcessTags = s; });

            // The default "00:00:00" makes a missing key parse to TimeSpan.Zero.
            SetIfExists(metaData, "DesignStatTotalDesignTime", "00:00:00",
                s => { DesignStatTotalDesignTime = TimeSpan.Parse(s); });

            // The int parses here use the current culture, while SaveToObject writes with the
            // invariant one; plain digit strings read the same either way.
            SetIfExists(metaData, "EstimatedDesignHours", "0",
                s => { EstimatedDesignHours = int.Parse(s); });

            SetIfExists(metaData, "EstimatedBaselineCycleTime", "0",
                s => { EstimatedBaselineCycleTime = int.Parse(s); });

            SetIfExists(metaData, "EstimatedBaselineCycleCost", "0",
                s => { EstimatedBaselineCycleCost = int.Parse(s); });

            SetIfExists(metaData, "EstimatedBaselineOnetimeCost", "0",
                s => { EstimatedBaselineOnetimeCost = int.Parse(s); });

            SetIfExists(metaData, "LaborCostPerHour", "0",
                s => { LaborCostPerHour = int.Parse(s); });

            // The statistics from here on have private setters and are only ever set in this
            // method.
            SetIfExists(metaData, "AverageCycleTime", "0",
                s => { AverageCycleTime = int.Parse(s); });

            SetIfExists(metaData, "StartCountTotal", "0",
                s => { StartCountTotal = int.Parse(s); });

            SetIfExists(metaData, "StartCountPerWeek", "0",
                s => { StartCountPerWeek = int.Parse(s); });

            SetIfExists(metaData, "ParticipantCount", "0",
                s => { ParticipantCount = int.Parse(s); });

            SetIfExists(metaData, "LastStarted", "0",
                s => { LastStarted = int.Parse(s); });

            // Marks the model as holding loaded data. Clear turns this off again right afterwards.
            EnablePreview = true;
        }

        /// <summary>
        /// Accepts a null dictionary and then treats every key as missing, so each Version property
        /// takes its default.
        /// </summary>
        private void UpdateVersionProperties(Dictionary<string, string> versionMetaData)
        {
            versionMetaData = versionMetaData ?? new Dictionary<string, string>();
            SetIfExists(versionMetaData, "PublishedBy", string.Empty,
                s => { VersionPublishedBy = s; });

            SetIfExists(versionMetaData, "PublishedDate", string.Empty,
                s => { VersionPublishedDate = s; });

            // Same default and parsing as the application-level design time, applied to the
            // version's own entry.
            SetIfExists(versionMetaData, "DesignStatTotalDesignTime", "00:00:00",
                s => { VersionTotalDesignTime = TimeSpan.Parse(s); });

            SetIfExists(versionMetaData, "EstimatedDesignHours", "0",
                s => { VersionEstimatedDesignHours = int.Parse(s); });

            SetIfExists(versionMetaData, "EstimatedBaselineCycleTime", "0",
                s => { VersionEstimatedBaselineCycleTime = int.Parse(s); });

            SetIfExists(versionMetaData, "EstimatedBaselineCycleCost", "0",
                s => { VersionEstimatedBaselineCycleCost = int.Parse(s); });

            SetIfExists(versionMetaData, "EstimatedBaselineOnetimeCost", "0",
                s => { VersionEstimatedBaselineOnetimeCost = int.Parse(s); });

            SetIfExists(versionMetaData, "LaborCostPerHour", "0",
                s => { VersionLaborCostPerHour = int.Parse(s); });

            SetIfExists(versionMetaData, "AverageCycleTime", "0",
                s => { VersionAverageCycleTime = int.Parse(s); });

            SetIfExists(versionMetaData, "StartCountTotal", "0",
                s => { VersionStartCountTotal = int.Parse(s); });

            SetIfExists(versionMetaData, "StartCountPerWeek", "0",
                s => { VersionStartCountPerWeek = int.Parse(s); });

            SetIfExists(versionMetaData, "ParticipantCount", "0",
                s => { VersionParticipantCount = int.Parse(s); });

            SetIfExists(versionMetaData, "LastStarted", "0",
                s => { VersionLastStarted = int.Parse(s); });
        }

        /// <summary>
        /// Returns the stored multilanguage value for the key, or an empty one when the key is
        /// missing. Either way it is passed through FilterAndExtendWithLanguages with the given
        /// codes.
        /// </summary>
        private static SharedMultilanguageString SafeLanguageString(string key, IReadOnlyDictionary<string, string> metaData,
            IEnumerable<string> languageCodes)
        {
            var multilanguageString = new SharedMultilanguageString();

            // ContainsKey followed by the indexer looks the key up twice. A stored null is passed
            // to FromSimpleString as is.
            if (metaData.ContainsKey(key))
            {
                multilanguageString = metaData[key].FromSimpleString();
            }

            // Runs on both the found and the empty string, so an absent key is still extended with
            // the requested languages.
            multilanguageString.FilterAndExtendWithLanguages(languageCodes);

            return multilanguageString;
        }

        /// <summary>
        /// Always calls setFunc exactly once, with the stored text when the key exists and with
        /// defaultValue otherwise. Missing keys therefore reset a property rather than leave its
        /// previous value.
        /// </summary>
        private static void SetIfExists(Dictionary<string, string> metaData, string propertyName, string defaultValue, Action<string> setFunc)
        {
            // Only the presence of the key is checked. A present key whose value is null or empty
            // reaches setFunc, where the parse calls throw.
            if (metaData.ContainsKey(propertyName))
            {
                setFunc(metaData[propertyName]);
            }
            else
            {
                setFunc(defaultValue);
            }
        }
    }
}
