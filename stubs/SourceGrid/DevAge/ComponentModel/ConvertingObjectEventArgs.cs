// Stand-in for DevAge.ComponentModel conversion events used by SourceGrid editors.
using System;

namespace DevAge.ComponentModel
{
    public enum ConvertingStatus
    {
        Converting,
        Completed,
        Error
    }

    public class ConvertingObjectEventArgs : EventArgs
    {
        public ConvertingObjectEventArgs(object value, Type destinationType)
        {
            Value = value;
            DestinationType = destinationType;
        }

        public object Value { get; set; }
        public Type DestinationType { get; }
        public ConvertingStatus ConvertingStatus { get; set; } = ConvertingStatus.Converting;
    }
}
