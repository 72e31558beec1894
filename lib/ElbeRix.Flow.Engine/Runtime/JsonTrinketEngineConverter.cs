/*
 * Turns trinkets into JSON objects and back for a Json.NET serializer, recursing into record
 * members and table cells. Writing picks a type tag by the trinket's runtime class. Reading
 * switches on that tag and rebuilds the matching trinket, so the two switches must keep the same
 * tags. Null trinkets write and read as JSON null at any depth.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElbeRix.Flow.Engine.Runtime.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElbeRix.Flow.Engine.Runtime
{
    /// <summary>
    /// Writes a trinket as a JSON object {"type": ..., "value": ...} and reads it back. Records
    /// keep their members, tables their field names and rows; binary data travels as base64 and
    /// is stored with the treasurer when read.
    /// </summary>
    public class JsonTrinketEngineConverter : JsonConverter
    {
        /// <summary>
        /// May be null; then binary data that is read stays as in-memory bytes instead of being
        /// stored.
        /// </summary>
        private readonly ITreasurer treasurer;

        public JsonTrinketEngineConverter(ITreasurer treasurer)
        {
            this.treasurer = treasurer;
        }

        public override bool CanConvert(Type objectType) => typeof(Trinket).IsAssignableFrom(objectType);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ToJson((Trinket)value).WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null stands for a null trinket, so it is returned before trying to load an
            // object.
            if (reader.TokenType == JsonToken.Null) return null;
            return FromJson(JObject.Load(reader));
        }

        private static JToken ToJson(Trinket trinket)
        {
            switch (trinket)
            {
                case null:
                    return JValue.CreateNull();
                case StringTrinket s:
                    return new JObject { ["type"] = "string", ["value"] = s.Value };
                case NumericTrinket n:
                    // Not-a-number is written as a null value under the number tag, which reading
                    // turns back into not-a-number.
                    return new JObject { ["type"] = "number", ["value"] = n.Value.HasValue ? new JValue(n.Value.Value) : JValue.CreateNull() };
                case BooleanTrinket b:
                    return new JObject { ["type"] = "boolean", ["value"] = b.Value };
                case DateTimeTrinket d:
                    // The round-trip format keeps the date's kind, matching RoundtripKind when it
                    // is read.
                    return new JObject { ["type"] = "datetime", ["value"] = d.Value.ToString("o", CultureInfo.InvariantCulture) };
                case BinaryStreamTrinket binary:
                    // All the bytes are read into memory and written as one base64 string.
                    return new JObject { ["type"] = "binary", ["value"] = Convert.ToBase64String(binary.ReadAllBytes()) };
                case RecordTrinket record:
                    return new JObject { ["type"] = "record", ["value"] = new JObject(record.Members.Select(m => new JProperty(m.Key, ToJson(m.Value)))) };
                case TableTrinket table:
                    // Field names are written beside the rows so an empty table keeps its columns;
                    // each row is an object keyed by column name.
                    return new JObject
                    {
                        ["type"] = "table",
                        ["fields"] = new JArray(table.FieldNames),
                        ["value"] = new JArray(table.Rows.Select(r => new JObject(r.Members.Select(m => new JProperty(m.Key, ToJson(m.Value))))))
                    };
                default:
                    throw new NotSupportedException("Cannot write a " + trinket.GetType().Name + " as JSON.");
            }
        }

        private Trinket FromJson(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null) return null;
            var value = token["value"];
            switch ((string)token["type"])
            {
                case "string":
                    return new StringTrinket((string)value);
                case "number":
                    return value.Type == JTokenType.Null ? NumericTrinket.NotANumber() : new NumericTrinket((decimal)value);
                case "boolean":
                    return new BooleanTrinket((bool)value);
                case "datetime":
                    return new DateTimeTrinket(DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
                case "binary":
                    var bytes = Convert.FromBase64String((string)value);
                    // With a treasurer, the decoded bytes are written into a newly saved treasure
                    // and the trinket refers to it.
                    return treasurer == null
                        ? BinaryStreamTrinket.FromBytes(bytes)
                        : BinaryStreamTrinket.FromTreasure(treasurer.SaveTreasure(s => s.Write(bytes, 0, bytes.Length)), treasurer);
                case "record":
                    return new RecordTrinket(((JObject)value).Properties().Select(p => new KeyValuePair<string, Trinket>(p.Name, FromJson(p.Value))).ToList());
                case "table":
                    var fields = token["fields"].Select(f => (string)f).ToList();
                    // A row without a property for some field gives a null token there, which
                    // becomes a null cell.
                    var rows = ((JArray)value).Select(row => fields.Select(f => FromJson(row[f])).ToList()).ToList();
                    return new TableTrinket(new MemoryTableTrinketDataProvider(fields, rows), fields);
                default:
                    // An unknown or missing type tag ends reading here.
                    throw new NotSupportedException("Unknown trinket type in JSON: " + (string)token["type"]);
            }
        }
    }
}
