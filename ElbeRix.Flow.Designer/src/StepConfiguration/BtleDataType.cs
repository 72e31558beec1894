/*
 * Data types, each with a friendly display name: signed and unsigned integers from 8 to 64 bits,
 * and UTF-8 text. Values follow declaration order, so reordering the members changes them.
 */
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.StepConfiguration
{
    public enum BtleDataType
    {
        [FriendlyName("Signed Byte")] Int8,
        [FriendlyName("Signed 16-bit Integer")] Int16,
        [FriendlyName("Signed 32-bit Integer")] Int32,
        [FriendlyName("Signed 64-bit Integer")] Int64,
        [FriendlyName("Unsigned Byte")] UInt8,
        [FriendlyName("Unsigned 16-bit Integer")] UInt16,
        [FriendlyName("Unsigned 32-bit Integer")] UInt32,
        [FriendlyName("Unsigned 64-bit Integer")] UInt64,
        [FriendlyName("UTF-8 Text")] Utf8Text,
    }
}
