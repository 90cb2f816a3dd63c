/*
 * Covers Option<T>, which is either Some value or None. It tests creation through Some, None and
 * implicit conversion, where null becomes None. It also tests Match and its variants,
 * Map/Bind/Where/Tap chaining, fallbacks such as GetOrElse and OrElse, and the same operations
 * over Task<Option<T>>. The Async helper wraps an option in a completed task, so the async
 * overloads run without real waiting. The log lists record which callbacks ran and in what order.
 */
using static FunctionalProgramming.Prelude;

namespace FunctionalProgramming.Tests;

public class OptionTests
{
    private static Task<Option<T>> Async<T>(Option<T> option) => Task.FromResult(option);

    [Fact]
    public void WorkWithOptionalValues()
    {
        Option<int> two = Some(2);
        Option<int> none = None;
        string? missing = null;
        // Converting a null string implicitly gives None rather than Some(null).
        Option<string> fromNull = missing!;
        var log = new List<string>();

        Assert.Equal("Some(2)", two.ToString());
        Assert.Equal("None", fromNull.ToString());
        Assert.Equal(3, two.Match(x => x + 1, () => 0));
        Assert.Equal(0, none.Match(x => x + 1, () => 0));
        two.Match(x => log.Add($"some {x}"), () => log.Add("none"));
        // MatchAll takes a single action that runs in either case: here for None, and later for an
        // async Some.
        none.MatchAll(() => log.Add("all"));
        Assert.Equal(Some("2"), two.Map(x => $"{x}"));
        // Bind flattens the returned option; since 2 > 5 is false, the result is None.
        Assert.Equal(None, two.Bind(x => x > 5 ? Some(x) : None));
        Assert.Equal(two, two.Where(x => x == 2));
        Assert.Equal(None, two.Where(x => x > 2));
        two.Tap(x => log.Add($"tap {x}"));
        // Tap on None skips the action, so the log gets only "tap 2".
        none.Tap(x => log.Add($"tap {x}"));
        Assert.Equal(two, two.ThrowIfNone(new InvalidOperationException()));
        // == compares contents, and default(Option<int>) is None.
        Assert.True(two == Some(2) && two != none && none.Equals(None) && none == default);

        Assert.Equal(2, two.GetOrElse(5));
        // The Func overload makes the fallback lazy.
        Assert.Equal(5, none.GetOrElse(() => 5));
        Assert.Equal(2, two.Unwrap());
        Assert.Equal(2, two.ValueOrThrow(() => new ArgumentException()));
        Assert.Equal(Some(7), none.OrElse(Some(7)));
        Assert.Equal(two, two.OrElse(() => Some(7)));
        none.IfNone(() => log.Add("if none"));
        two.If(x => x > 1, x => log.Add($"if {x}"));
        two.IfElse(x => x > 5, x => log.Add("then"), x => log.Add($"otherwise {x}"));
        // AsOption on a nullable int gives Some when it has a value. AsOption<Exception> on an
        // object that is not an Exception gives None, so that overload works as a type test.
        Assert.Equal(Some(4), ((int?)4).AsOption());
        Assert.Equal(None, ((object)"text").AsOption<Exception>());
        Assert.Equal(Some("text"), "text".AsOption());

        Assert.Equal(["some 2", "all", "tap 2", "if none", "if 2", "otherwise 2"], log);
        // Some rejects null with ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => Some<string>(null!));
        Assert.Throws<InvalidOperationException>(() => none.Unwrap());
        Assert.Throws<ArgumentException>(() => none.ValueOrThrow(() => new ArgumentException()));
        // ThrowIfNone<T> creates and throws an exception of the given type.
        Assert.Throws<KeyNotFoundException>(() => none.ThrowIfNone<KeyNotFoundException>());
    }

    [Fact]
    public void NoneEqualsEveryEmptyOption()
    {
        Option<int> none = None;

        // None from Prelude, None by conversion and default all compare and hash the same, while
        // Some(0) stays distinct even though 0 is default(int).
        Assert.True(none.Equals((object)None));
        Assert.False(Some(0).Equals((object)None));
        Assert.False(Some(0).Equals(none));
        Assert.Equal(none.GetHashCode(), default(Option<int>).GetHashCode());
    }

    [Fact]
    public async Task NullableResultsCollapseToNone()
    {
        Option<int> two = Some(2);

        // When Map's function returns a nullable, a null result collapses to None instead of
        // Some(null); here 2 > 5 is false, so the result is null.
        Assert.Equal(None, two.Map(x => x > 5 ? x : (int?)null));
        Assert.Equal(Some(2), two.Map(x => (int?)x));
        Assert.Equal(None, await two.Map(x => Task.FromResult((int?)null)));
        Assert.Equal(None, await Async(two).Map(x => Task.FromResult((int?)null)));
        Assert.Equal(Some(3), await Async(two).Map(x => Task.FromResult((int?)x + 1)));
        Assert.Equal(None, await Async(two).Map(x => (int?)null));
        Assert.Equal(None, await Task.FromResult((int?)null).AsOption());
        Assert.Equal(Some(1), await Task.FromResult((int?)1).AsOption());
    }

    [Fact]
    public void GetOrElseRejectsAMissingFallbackEvenForSome()
    {
        // The fallback delegate is checked for null even when the option is Some and the fallback
        // would never be called.
        Assert.Throws<ArgumentNullException>(() => Some(1).GetOrElse((Func<int>)null!));
    }

    [Fact]
    public async Task ChainAsyncOptionals()
    {
        var two = Async<int>(Some(2));
        var none = Async<int>(None);
        var log = new List<string>();

        Assert.Equal(Some(3), await two.Map(x => x + 1));
        Assert.Equal(Some(4), await two.Map(async x => { await Task.Yield(); return x * 2; }));
        Assert.Equal(Some("2"), await two.Bind(x => Async(Some($"{x}"))));
        Assert.Equal(None, await two.Bind(x => x > 5 ? Some(x) : None));
        // Bind on a plain option with a binder that returns a task gives back a task.
        Assert.Equal(Some(2), await Some(2).Bind(x => Async(Some(x))));
        Assert.Equal("some 2", await two.Match(x => $"some {x}", () => "none"));
        Assert.Equal("none", await none.Match(x => Task.FromResult($"some {x}"), () => Task.FromResult("none")));
        await none.Match(x => log.Add($"some {x}"), () => log.Add("none"));
        await two.MatchAll(() => log.Add("all"));
        await none.MatchAll(() => { log.Add("all async"); return Task.CompletedTask; });
        Assert.Equal(Some(2), await two.Tap(x => log.Add($"tap {x}")));
        // The async Tap on None neither calls the action nor adds "tap" to the log.
        Assert.Equal(None, await none.Tap(async x => { await Task.Yield(); log.Add($"tap {x}"); }));
        Assert.Equal(Some(2), await two.Where(x => x == 2));
        Assert.Equal(None, await two.Where(x => Task.FromResult(x > 2)));
        // Where with an async predicate works on a plain option too, and returns a task.
        Assert.Equal(None, await Some(2).Where(x => Task.FromResult(x > 2)));
        await none.IfNone(() => log.Add("if none"));
        await two.If(x => Task.FromResult(x > 1), x => log.Add($"if {x}"));
        await two.IfElse(x => x > 5, x => log.Add("then"), x => log.Add($"otherwise {x}"));
        Assert.Equal(Some(9), await none.OrElse(() => Some(9)));
        Assert.Equal(5, await none.GetOrElse(5));
        Assert.Equal(2, await two.Unwrap());
        Assert.Equal(2, await two.ValueOrThrow(() => new ArgumentException()));
        await none.Ignore();
        Assert.Equal(Some("x"), await Task.FromResult("x").AsOption());

        Assert.Equal(["none", "all", "all async", "tap 2", "if none", "if 2", "otherwise 2"], log);
        await Assert.ThrowsAsync<InvalidOperationException>(() => none.Unwrap());
        await Assert.ThrowsAsync<ArgumentException>(() => none.ValueOrThrow(() => new ArgumentException()));
    }

    [Fact]
    public async Task JoinAsyncOptionalsIntoATuple()
    {
        // Each Append awaits both sides and joins their Some values into a wider tuple, up to
        // eight elements.
        var joined = await Async(Some(1))
            .Append(Async(Some("b")))
            .Append(Async(Some(3.0)))
            .Append(Async(Some('d')))
            .Append(Async(Some(5L)))
            .Append(Async(Some(6)))
            .Append(Async(Some(7)))
            .Append(Async(Some(8)));

        Assert.Equal(Some((1, "b", 3.0, 'd', 5L, 6, 7, 8)), joined);
        // A single None anywhere in the chain makes the whole result None.
        Assert.Equal(None, await Async(Some(1)).Append(Async<string>(None)).Append(Async(Some(3))));
        Assert.Equal(None, await Async<int>(None).Append(Async(Some("b"))));
    }
}
