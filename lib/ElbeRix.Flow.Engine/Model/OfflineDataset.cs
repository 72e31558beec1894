using System;

namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// A data set (suitcase) a lane keeps for offline use: the output record of a component,
    /// kept for ExpirationMilliseconds (null: it never expires).
    /// </summary>
    public class OfflineDataset
    {
        public OfflineDataset(string name, Guid componentId, string outputRecord, ExpirationDateInterval expirationType, long? expirationMilliseconds, bool allowExpiredData)
        {
            Name = name;
            ComponentId = componentId;
            OutputRecord = outputRecord;
            ExpirationType = expirationType;
            ExpirationMilliseconds = expirationMilliseconds;
            AllowExpiredData = allowExpiredData;
        }

        public string Name { get; }
        public Guid ComponentId { get; }
        public string OutputRecord { get; }
        public ExpirationDateInterval ExpirationType { get; }
        public long? ExpirationMilliseconds { get; }
        public bool AllowExpiredData { get; }
    }
}
