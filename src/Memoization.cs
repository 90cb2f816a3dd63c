/*
 * Wraps a one-argument function so results are cached per argument in a dictionary captured by the
 * returned closure; the concurrent variant caches through ConcurrentDictionary.GetOrAdd.
 */
using System.Collections.Concurrent;

namespace FunctionalProgramming;

public static class Memoization
{
    public static Func<T, TR> Memoize<T, TR>(Func<T, TR> func)
    {
        Dictionary<T, TR> cache = new();

        return arg => cache.TryGetValue(arg, out TR val) ?
                        val :
                        (cache[arg] = func(arg));
    }

    public static Func<T, TR> MemoizeThreadSafe<T, TR>(Func<T, TR> func)
    {
        var cache = new ConcurrentDictionary<T, TR>();

        return arg => cache.GetOrAdd(arg, func);
    }
}
