/*
 * Converts JSON from a Utf8JsonReader into script Values: objects become records, arrays become
 * sequences of unknown element type, and strings, numbers, booleans and null become their scalar
 * forms. ConvertNext tries each Read method in turn, and each returns null unless the current
 * token is its kind.
 */
using System.Text.Json;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public static class JsonToValueConverter
{
    public static Value Convert(Utf8JsonReader reader)
    {
        // A new reader sits before its first token; because the reader is passed by value, the
        // caller's copy does not advance.
        reader.Read();
        return ConvertNext(ref reader);
    }

    private static Value ConvertNext(ref Utf8JsonReader reader) =>
        ReadObject(ref reader) ?? ReadArray(ref reader) ?? ReadString(ref reader) ?? ReadNumber(ref reader) ?? ReadBool(ref reader) ?? ReadNull(ref reader) ?? throw new JsonException("Unexpected JSON token.");

    private static Value? ReadString(ref Utf8JsonReader reader)
    {
        return reader.TokenType == JsonTokenType.String ? Value.CreateText(reader.GetString()!) : null;
    }
    
    private static Value? ReadNumber(ref Utf8JsonReader reader)
    {
        // GetDecimal throws when the number is outside decimal's range, such as 1e400.
        return reader.TokenType == JsonTokenType.Number ? Value.CreateNumber(reader.GetDecimal()) : null;
    }

    private static Value? ReadBool(ref Utf8JsonReader reader)
    {
        if (reader.TokenType == JsonTokenType.False)
            return Value.False;
        if (reader.TokenType == JsonTokenType.True)
            return Value.True;
        return null;
    }

    private static Value? ReadNull(ref Utf8JsonReader reader)
    {
        return reader.TokenType == JsonTokenType.Null ? Value.Null : null;
    }

    private static Value? ReadObject(ref Utf8JsonReader reader)
    {
        if (reader.TokenType == JsonTokenType.StartObject)
        {
            var dictionary = new Dictionary<string, Value>();
            
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                    return Value.CreateRecord(new(dictionary));

                // Each loop step starts on a property name; Read moves to its value, and
                // ConvertNext ends on that value's last token, so the next Read reaches the
                // following name. A duplicate name makes Add throw.
                var propertyName = reader.GetString() ?? throw new JsonException("Expected a property name.");
                
                reader.Read();
            
                dictionary.Add(propertyName, ConvertNext(ref reader));
            }
        }

        return null;
    }

    private static Value? ReadArray(ref Utf8JsonReader reader)
    {
        if (reader.TokenType == JsonTokenType.StartArray)
        {
            var array = new List<Value>();

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndArray)
                    break;

                array.Add(ConvertNext(ref reader));
            }

            return Value.CreateSequence(new Sequence(array, Tau.Unknown));
        }
        return null;
    }
}
