/*
 * Tests the helpers in Prelude and the extension methods around them. These include Fun wrappers
 * that turn actions into Unit-returning functions, Curry, Lift over tasks, query syntax and
 * Then-style chaining on Task, and tuple Apply and Append. Also covered are Using and UsingAsync
 * disposal, ForEach over sync and async sequences, GetValueOrNone on dictionaries, and Memoize.
 * The Resource class counts its disposals so the facts can check that each Using call disposes
 * once, even when the body throws.
 */
using static FunctionalProgramming.Prelude;

namespace FunctionalProgramming.Tests;

public class HelperTests
{
    /// <summary>
    /// Dispose and DisposeAsync bump the same counter, so a test sees how many disposals happened,
    /// not which path ran.
    /// </summary>
    private sealed class Resource : IDisposable, IAsyncDisposable
    {
        public int Disposals { get; private set; }

        public void Dispose() => Disposals++;

        public ValueTask DisposeAsync()
        {
            Disposals++;
            return ValueTask.CompletedTask;
        }
    }

    [Fact]
    public async Task ComposeFunctions()
    {
        var calls = new List<int>();

        // Fun over an action returns a function that runs it and yields Unit.Default. calls
        // records 0 here and 1 + 2 = 3 on the next line.
        Assert.Equal(Unit.Default, Fun(() => calls.Add(0))());
        Assert.Equal(Unit.Default, Fun((int a, int b) => calls.Add(a + b))(1, 2));
        Assert.Equal(7, Fun((int a, int b) => a + b)(3, 4));
        // Curry splits a three-argument function into three one-argument calls applied left to
        // right.
        Assert.Equal("abc", Curry((string a, string b, string c) => a + b + c)("a")("b")("c"));
        // Lift awaits both tasks and applies the function to their results, here 2 * 5.
        Assert.Equal(10, await Lift((int a, int b) => a * b, Task.FromResult(2), Task.FromResult(5)));
        Assert.Equal("1x2", await Lift((int a, string b, int c) => $"{a}{b}{c}", Task.FromResult(1), Task.FromResult("x"), Task.FromResult(2)));
        Assert.Equal([0, 3], calls);
        Assert.True(new Unit() == Unit.Default);
        Assert.Equal("()", Unit.Default.ToString());

        // When one lifted task faults, awaiting the lifted result rethrows that task's exception.
        await Assert.ThrowsAsync<TimeoutException>(
            () => Lift((int a, int b) => a + b, Task.FromResult(1), Task.FromException<int>(new TimeoutException())));
    }

    [Fact]
    public async Task CombineTasks()
    {
        var log = new List<string>();
        var resource = new Resource();
        var asyncResource = new Resource();

        // In query syntax over Task, the second from can use a, so b is 20 and the sum is 22.
        var sum = await (from a in Task.FromResult(2) from b in Task.FromResult(a * 10) select a + b);
        Assert.Equal(22, sum);
        Assert.Equal("4", await Task.FromResult(4).Select(x => $"{x}"));
        Assert.Equal(5, await Task.FromResult(4).Then(x => x + 1));
        Assert.Equal(6, await Task.FromResult(4).Then(x => Task.FromResult(x + 2)));
        Assert.Equal(8, await Task.CompletedTask.Then(() => 8));
        await Task.CompletedTask.Then(() => log.Add("then"));
        // Peek runs a side effect and passes the value through unchanged, whether the effect is
        // sync or returns a Task.
        Assert.Equal(4, await Task.FromResult(4).Peek(x => log.Add($"peek {x}")));
        Assert.Equal(4, await Task.FromResult(4).Peek(x => { log.Add("async peek"); return Task.CompletedTask; }));
        // Apply calls the function held in a task, with either a task argument or a plain value.
        Assert.Equal(9, await Task.FromResult<Func<int, int>>(x => x * 3).Apply(Task.FromResult(3)));
        Assert.Equal(12, await Task.FromResult<Func<int, int>>(x => x * 3).Apply(4));
        Assert.Equal("done", await Task.CompletedTask.Pure("done"));
        Assert.Equal(1, await 1.Return());
        Assert.Equal(2, await 2.AsTask());
        await Task.FromResult(3).Ignore();
        // The body reads Disposals before disposal happens, so it sees 0; the single disposal is
        // checked later.
        Assert.Equal(0L, await Task.FromResult(resource).Using(r => Task.FromResult((long)r.Disposals)));
        await Task.FromResult(asyncResource).UsingAsync(r => Task.FromResult(r.Disposals));

        Assert.Equal(["then", "peek 4", "async peek"], log);
        Assert.Equal((1, 1), (resource.Disposals, asyncResource.Disposals));
        // A faulted source skips the continuation, so the log still has only three entries
        // afterwards.
        await Assert.ThrowsAsync<TimeoutException>(
            () => Task.FromException<int>(new TimeoutException()).Then(x => { log.Add("not run"); return x; }));
        Assert.Equal(3, log.Count);
    }

    [Fact]
    public async Task WorkWithTuples()
    {
        // Apply spreads a tuple into a function's parameters, up to seven elements.
        Assert.Equal("1a", (1, "a").Apply((n, s) => $"{n}{s}"));
        Assert.Equal("1234567", (1, 2, 3, 4, 5, 6, 7).Apply((a, b, c, d, e, f, g) => $"{a}{b}{c}{d}{e}{f}{g}"));
        Assert.Equal((1, "a", true), (1, "a").Append(true));
        // Appending to a seven-element tuple gives an eight-element one, which compares equal to
        // the literal (1, …, 8).
        Assert.Equal((1, 2, 3, 4, 5, 6, 7, 8), (1, 2, 3, 4, 5, 6, 7).Append(8));
        // Append on tasks awaits each one and builds a wider tuple from their results.
        Assert.Equal((1, "b", 3.0), await Task.FromResult(1).Append(Task.FromResult("b")).Append(Task.FromResult(3.0)));
        Assert.Equal((1, 2, 3, 4, 5, 6, 7, 8), await Task.FromResult(1).Append(Task.FromResult(2)).Append(Task.FromResult(3))
            .Append(Task.FromResult(4)).Append(Task.FromResult(5)).Append(Task.FromResult(6)).Append(Task.FromResult(7))
            .Append(Task.FromResult(8)));

        await Assert.ThrowsAsync<TimeoutException>(
            () => Task.FromResult(1).Append(Task.FromException<int>(new TimeoutException())));
    }

    [Fact]
    public async Task DisposeAfterUse()
    {
        // There is one counter per Using variant, and the last one is used twice for the two
        // throwing cases.
        var resources = Enumerable.Range(0, 7).Select(_ => new Resource()).ToArray();
        void Fail(Resource r) => throw new TimeoutException();

        resources[0].Using(r => { });
        // Disposals is read inside the body, before disposal, so the result is 0 + 1 = 1.
        Assert.Equal(1, resources[1].Using(r => r.Disposals + 1));
        await resources[2].Using(r => Task.CompletedTask);
        Assert.Equal(2, await resources[3].Using(r => Task.FromResult(r.Disposals + 2)));
        await resources[4].UsingAsync(r => Task.CompletedTask);
        Assert.Equal(3, await resources[5].UsingAsync(r => Task.FromResult(r.Disposals + 3)));

        // Using still disposes when the body throws, then lets the exception through. Together
        // with the async failure, this leaves resources[6] at 2.
        Assert.Throws<TimeoutException>(() => resources[6].Using(Fail));
        await Assert.ThrowsAsync<TimeoutException>(() => resources[6].UsingAsync(r => Task.FromException(new TimeoutException())));
        Assert.Equal([1, 1, 1, 1, 1, 1, 2], resources.Select(r => r.Disposals));
    }

    [Fact]
    public async Task WalkAnySequence()
    {
        IEnumerable<int> sequence = new List<int> { 1, 2 };
        var seen = new List<string>();
        void Fail(int x) => throw new TimeoutException();
        // The async iterator yields only after a Task.Yield, so ForEach must truly await the
        // sequence.
        async IAsyncEnumerable<int> Numbers()
        {
            await Task.Yield();
            yield return 3;
            yield return 4;
        }

        sequence.ForEach(x => seen.Add($"{x}"));
        sequence.ForEach((x, i) => seen.Add($"{i}:{x}"));
        await sequence.ForEach(x => { seen.Add($"a{x}"); return Task.CompletedTask; });
        await Numbers().ForEach(x => { seen.Add($"b{x}"); return Task.CompletedTask; });
        // A plain synchronous action can also be run over an async sequence.
        await Numbers().ForEach(x => seen.Add($"c{x}"));

        Assert.Equal(["1", "2", "0:1", "1:2", "a1", "a2", "b3", "b4", "c3", "c4"], seen);
        // An exception thrown by the action propagates out of ForEach.
        Assert.Throws<TimeoutException>(() => sequence.ForEach(Fail));
    }

    [Fact]
    public void LookUpWithoutThrowing()
    {
        var dictionary = new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };

        // GetValueOrNone returns Some for a present key, None for a missing one, and throws
        // ArgumentNullException for a null key.
        Assert.Equal(Some(2), dictionary.GetValueOrNone("b"));
        Assert.Equal(None, dictionary.GetValueOrNone("z"));
        Assert.Throws<ArgumentNullException>(() => dictionary.GetValueOrNone(null!));
    }

    [Fact]
    public void CacheAFunction()
    {
        var calls = new List<string>();
        // Memoize caches results by argument: the second "ab" call is answered from the cache, so
        // calls holds each distinct argument only once.
        var length = Memoization.Memoize((string s) => { calls.Add(s); return s.Length; });
        var threadSafeLength = Memoization.MemoizeThreadSafe((string s) => { calls.Add($"safe {s}"); return s.Length; });

        Assert.Equal([2, 3, 2], new[] { length("ab"), length("abc"), length("ab") });
        Assert.Equal([1, 4, 1], new[] { threadSafeLength("x"), threadSafeLength("wxyz"), threadSafeLength("x") });

        Assert.Equal(["ab", "abc", "safe x", "safe wxyz"], calls);
        // A null argument is rejected with ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => length(null!));
    }
}
