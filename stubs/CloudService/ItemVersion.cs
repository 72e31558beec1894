// Stand-in for the cloud service (see CloudService.csproj): one version of an item, with its designer
// XML, runtime data and tasks, and the branch information last put for it. A committed version is locked.
using System;
using System.Collections.Generic;

namespace CloudService
{
    public class ItemVersion
    {
        public Guid Id { get; set; }
        public Guid ItemId { get; set; }
        public int Number { get; set; }
        public Guid? BasedOnId { get; set; }
        public bool Committed { get; set; }
        public string Comment { get; set; } = "";
        public DateTimeOffset Timestamp { get; set; }
        public Guid CreatedBy { get; set; }

        /// <summary>"designerXml", "data" and "tasks", each stored as the bytes that were put.</summary>
        public Dictionary<string, Blob> Blobs { get; } = new Dictionary<string, Blob>();

        public string ParameterType { get; set; }
        public string ResultType { get; set; }
        public List<Usage> Assets { get; set; } = new List<Usage>();
        public int Errors { get; set; }
        public bool IsInbox { get; set; }
        public bool HasSuitcase { get; set; }
    }
}
