/*
 * Names the service, characteristic and data type that pick out the BTLE value an event step waits
 * for; all three are fixed at construction.
 */
using System;

namespace ElbeRix.Flow.Engine.Model.Triggers
{
    /// <summary>
    /// A value of a BTLE characteristic of a service.
    /// </summary>
    public class BtleTriggerConfiguration : TriggerConfiguration
    {
        public BtleTriggerConfiguration(Guid serviceUuid, Guid characteristicUuid, BtleTriggerDataType dataType)
        {
            ServiceUuid = serviceUuid;
            CharacteristicUuid = characteristicUuid;
            DataType = dataType;
        }

        public Guid ServiceUuid { get; }
        public Guid CharacteristicUuid { get; }
        public BtleTriggerDataType DataType { get; }
    }
}
