using System.Collections.Generic;

namespace FunctionalProgramming;

/// <summary>
/// Lookup helpers for Dictionary that return Option instead of throwing or using an out parameter;
/// a found value is wrapped, a missing key yields None.
/// </summary>
public static class DictionaryExtensions
{
    /// <summary>
    /// Поиск элемента в словаре. Если ключа нет в словарь - None, иначе оборачивает значение в Option
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="dictionary"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static Option<TValue> GetValueOrNone<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key) =>
        dictionary.TryGetValue(key, out var value) ? value : Prelude.None;
}
