/*
 * Reads a JSON array into an FList<T> and writes an FList<T> back out as a JSON array, handling
 * each element with the caller's serializer options.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FunctionalProgramming;

/// <summary>
/// Конвертация
/// </summary>
/// <typeparam name="T"></typeparam>
public sealed class FListJsonConverter<T> : JsonConverter<FList<T>>
{
    public override FList<T> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Any token other than the start of an array is rejected.
        if (reader.TokenType != JsonTokenType.StartArray)
        {
            throw new JsonException();
        }

        var list = FList<T>.Empty;
        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndArray)
            {
                break;
            }

            // Elements are prepended as they are read, so [1,2,3] builds 3,2,1, and the Reverse
            // below turns it back into 1,2,3.
            list = list.AddFirst(JsonSerializer.Deserialize<T>(ref reader, options)!);
        }
        return list.Reverse();
    }

    public override void Write(Utf8JsonWriter writer, FList<T> value, JsonSerializerOptions options)
    {
        JsonSerializer.Serialize(writer, value.AsEnumerable(), options);
    }
}
