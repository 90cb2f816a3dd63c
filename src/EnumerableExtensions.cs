using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FunctionalProgramming;

/// <summary>
/// Методы расширения для работы с перечислениями
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    /// Методы расширения для работы с перечислениями
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="enumerable"></param>
    /// <param name="action"></param>
    public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
    {
        // Runs the action synchronously in enumeration order; an exception from the action stops
        // the loop and propagates.
        foreach (var item in enumerable)
        {
            action(item);
        }
    }

    /// <summary>
    /// Методы расширения для работы с перечислениями
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="enumerable"></param>
    /// <param name="action"></param>
    public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T, int> action)
    {
        // The index counts from zero and is incremented after each call, so the first item gets 0.
        int i = 0;
        foreach (var item in enumerable)
        {
            action(item, i++);
        }
    }

    /// <summary>
    /// Методы расширения для работы с перечислениями
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="enumerable"></param>
    /// <param name="func"></param>
    public static async Task ForEach<T>(this IEnumerable<T> enumerable, Func<T, Task> func)
    {
        // Each call is awaited before the next starts, so items are processed one at a time, never
        // concurrently.
        foreach (var item in enumerable)
        {
            await func(item);
        }
    }

    /// <summary>
    /// Методы расширения для работы с перечислениями
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="enumerable"></param>
    /// <param name="func"></param>
    public static async Task ForEach<T>(this IAsyncEnumerable<T> enumerable, Func<T, Task> func)
    {
        // Items are pulled from the async sequence and processed strictly in order; the next item
        // is not requested until func completes.
        await foreach (var item in enumerable)
        {
            await func(item);
        }
    }

    /// <summary>
    /// Методы расширения для работы с перечислениями
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="enumerable"></param>
    /// <param name="func"></param>
    public static async Task ForEach<T>(this IAsyncEnumerable<T> enumerable, Action<T> func)
    {
        await foreach (var item in enumerable)
        {
            func(item);
        }
    }
}
