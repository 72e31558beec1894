/*
 * Keeps one local XML autosave record per org, app and branch under a root directory and offers it
 * back when an app is opened. Save overwrites the record and Clear deletes it. Get returns the
 * autosaved data instead of the server copy only when its ETag equals the server ETag and the
 * dialog reports that the user prefers it. Read and delete failures are swallowed, so a broken
 * file acts as absent, while write failures reach the caller of Save.
 */
using System.IO;
using System.Xml.Serialization;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Cloud
{
    public class Autosaver
    {
        private readonly IAutoSaveDialog _dialog;
        private readonly string _rootDirectory;

        /// <summary>
        /// Only the root is created here; the per-org and per-app folders are created on each Save.
        /// </summary>
        public Autosaver(IAutoSaveDialog dialog, string rootDirectory)
        {
            _dialog = dialog;
            _rootDirectory = rootDirectory;
            if (!Directory.Exists(rootDirectory))
                Directory.CreateDirectory(rootDirectory);
        }

        public void Save(FlowAppReference appRef, ETagged<string> data)
        {
            string filepath = CreatePath(appRef);
            if (File.Exists(filepath))
                File.Delete(filepath);
            if(!Directory.Exists(Path.GetDirectoryName(filepath)))
                Directory.CreateDirectory(Path.GetDirectoryName(filepath));
            using (FileStream fs = File.Create(filepath))
            {
                XmlSerializer s = new XmlSerializer(typeof(AutosaveRecord));
                // The record is stamped with local time, which Get passes to the dialog so the
                // user can weigh it against the server copy.
                s.Serialize(fs, new AutosaveRecord()
                {
                    Data = data.Data,
                    ETag = data.ETag,
                    Timestamp = System.DateTime.Now
                });
            }
        }


        public void Clear(FlowAppReference appRef)
        {
            try
            {
                string filepath = CreatePath(appRef);
                if (File.Exists(filepath))
                    File.Delete(filepath);
            }
            catch
            {
                // ignored
            }
        }

        public ETagged<string> Get(FlowAppReference appRef, ETagged<string> latest, System.DateTimeOffset latestSaveTime, string latestSaveUserName)
        {
            var referenceSaved = TryReadAutosaved(appRef, out AutosaveRecord record);
            // An autosave made on top of a different server version is ignored, because its ETag
            // no longer matches the latest one.
            var isMatchingAutosave = referenceSaved && record.ETag == latest.ETag;

            if (isMatchingAutosave && _dialog.UserChoosesAutoSavedOverOlder(record.Timestamp))
                return new ETagged<string>(record.Data, record.ETag);
            return latest;
        }

        private bool TryReadAutosaved(FlowAppReference appRef, out AutosaveRecord record)
        {
            record = null;
            try
            {
                string filepath = CreatePath(appRef);
                if (!File.Exists(filepath)) return false;

                using(FileStream fs = File.OpenRead(filepath))
                {
                    XmlSerializer s = new XmlSerializer(typeof(AutosaveRecord));
                    record = (AutosaveRecord) s.Deserialize(fs);
                    return true;
                }
            }
            catch
            {
                //ignored
            }
            return false;
        }

        /// <summary>
        /// The path is the root, then the short org id and short app id as folders, then the short
        /// branch id as the file name with no extension.
        /// </summary>
        private string CreatePath(FlowAppReference appRef)
        {
            var shortOrgId = appRef.OrgId.ToShortGuid();
            var shortAppId = appRef.AppId.ToShortGuid();
            var shortBranchId = appRef.Branch.ToShortGuid();
            return Path.Combine(_rootDirectory, shortOrgId, shortAppId, shortBranchId);
        }
    }

    [System.Serializable]
    public class AutosaveRecord
    {
        public string ETag { get; set; }
        public string Data { get; set; }
        public System.DateTime Timestamp { get; set; }
    }
}
