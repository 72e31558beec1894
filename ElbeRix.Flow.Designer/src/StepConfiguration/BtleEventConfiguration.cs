/*
 * Holds the settings for a BLE event step and a dispatch over BtleDataType that maps each of its
 * nine named values to a caller-supplied callback. Match takes every case as a Func, so only the
 * callback for the given type runs and results for the other cases are never built.
 * BtleEventConfiguration keeps the device name, the service and characteristic UUIDs and the data
 * type as plain serializable properties, and none of them is validated when it is set.
 */
using System;
using System.ComponentModel;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.Properties;
using System.Xml.Serialization;
using ElbeRix.Flow.Connector;
using ElbeRix.Flow.Connector.Designer;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Framework.Search;
using ElbeRix.Framework.Util;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    /// <summary>
    /// Maps each BTLE data type to one callback so callers handle every case; a value outside the
    /// enum throws ArgumentException.
    /// </summary>
    public static class BtleDataTypeExtensions
    {
        /// <summary>
        /// None of the callbacks is invoked before the switch, so a null delegate passed for a case
        /// that does not match is never called.
        /// </summary>
        public static T Match<T>(this BtleDataType dataType, 
            Func<T> onSignedInt8,
            Func<T> onSignedInt16, Func<T> onSignedInt32, Func<T> onSignedInt64,
            Func<T> onUnsignedInt8, Func<T> onUnsignedInt16, Func<T> onUnsignedInt32, Func<T> onUnsignedInt64,
            Func<T> onUtf8Text)
        {
            // Each case returns directly, so the order of the cases has no effect on the result.
            switch (dataType)
            {
                case BtleDataType.Int8:
                    return onSignedInt8();
                case BtleDataType.Int16:
                    return onSignedInt16();
                case BtleDataType.Int32:
                    return onSignedInt32();
                case BtleDataType.Int64:
                    return onSignedInt64();
                case BtleDataType.UInt8:
                    return onUnsignedInt8();
                case BtleDataType.UInt16:
                    return onUnsignedInt16();
                case BtleDataType.UInt32:
                    return onUnsignedInt32();
                case BtleDataType.UInt64:
                    return onUnsignedInt64();
                case BtleDataType.Utf8Text:
                    return onUtf8Text();

                // Reached when an integer that is not a named member is cast to the enum, for
                // example (BtleDataType)99, and no callback runs then.
                default:
                    throw new ArgumentException("Unknown BTLE data type");
            }
        }
    }

    /// <summary>
    /// Settings identifying a BLE device characteristic and how its value is read; the FriendlyName
    /// attributes supply property grid labels.
    /// </summary>
    [Serializable]
    public class BtleEventConfiguration
    {
        [FriendlyName("Device Type Name")]
        public string DeviceFriendlyName { get; set; }

        /// <summary>
        /// Stored as plain text: nothing here parses or checks the UUID format, so an empty or
        /// malformed value is kept as it is.
        /// </summary>
        [FriendlyName("Device Service UUID")]
        public string ServiceUuid { get; set; }

        [FriendlyName("Characteristic UUID")]
        public string CharacteristicUuid { get; set; }

        /// <summary>
        /// A configuration whose data type was never set holds default(BtleDataType), and a value
        /// outside the named members makes Match throw.
        /// </summary>
        [FriendlyName("Data Type")] 
        public BtleDataType DataType { get; set; }
    }
}
