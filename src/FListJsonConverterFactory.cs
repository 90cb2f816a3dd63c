/*
 * Lets System.Text.Json handle any closed FList<T> by creating an FListJsonConverter<T> for its
 * element type.
 */
using System;
using System.Text.Json.Serialization;

namespace FunctionalProgramming;

/// <summary>
/// Конвертор для десериализации
/// </summary>
public sealed class FListJsonConverterFactory : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert) =>
        typeToConvert.IsGenericType && typeToConvert.GetGenericTypeDefinition() == typeof(FList<>);

    public override JsonConverter? CreateConverter(Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
    {
        // FList<> has a single type parameter, so the first generic argument is the element type;
        // for FList<int> it is int.
        var type = typeToConvert.GetGenericArguments()[0];

        return (JsonConverter?)Activator.CreateInstance(typeof(FListJsonConverter<>).MakeGenericType(type));
    }
}
