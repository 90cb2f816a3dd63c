/*
 * Extension methods that run a function on a disposable item and dispose the item once the
 * function finishes or throws. The Using overloads rely on the using statement. The async
 * overloads await the function's task inside it, so disposal waits for that work to complete.
 * UsingAsync does the same for IAsyncDisposable items, using try/finally and an awaited
 * DisposeAsync.
 */
namespace FunctionalProgramming;

using System;
using System.Threading.Tasks;

public static class UsingExtensions
{
    public static void Using<T>(this T item, Action<T> func)
        where T : IDisposable
    {
        using (item)
            func(item);
    }

    public static async Task Using<T>(this T item, Func<T, Task> func)
        where T : IDisposable
    {
        using (item)
            await func(item);
    }

    public static async Task<TR> Using<T, TR>(this T item, Func<T, Task<TR>> func)
        where T : IDisposable
    {
        using (item)
            return await func(item);
    }

    public static TR Using<T, TR>(this T item, Func<T, TR> func)
        where T : IDisposable
    {
        using (item)
            return func(item);
    }

    public static async Task<TR> UsingAsync<T, TR>(this T item, Func<T, Task<TR>> func)
        where T : IAsyncDisposable
    {
        try
        {
            return await func(item);
        }
        finally
        {
            // The null check skips disposal for a null item, matching what the using statement
            // does for IDisposable.
            if (item is not null)
            {
                await item.DisposeAsync();
            }
        }
    }

    public static async Task UsingAsync<T>(this T item, Func<T, Task> func)
        where T : IAsyncDisposable
    {
        try
        {
            await func(item);
        }
        finally
        {
            if (item is not null)
            {
                await item.DisposeAsync();
            }
        }
    }
}
