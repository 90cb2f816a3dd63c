/*
 * Covers Result<T>, which holds either a success value or an Exception. It tests Ok, Failure and
 * implicit conversion, Match, Map, Bind, Tap, OnFailure and Finally on plain and task-wrapped
 * results, Sequence and Aggregate, and TryCatch, which turns thrown exceptions into failures. The
 * Cancelled property gives an already-cancelled token, and the call counters show that callbacks
 * are skipped when it is passed. Boom is one shared exception, so Assert.Same can show failures
 * are passed on as the same object.
 */
using static FunctionalProgramming.Prelude;

namespace FunctionalProgramming.Tests;

public class ResultTests
{
    private static readonly Exception Boom = new InvalidOperationException("boom");

    private static Task<Result<T>> Async<T>(Result<T> result) => Task.FromResult(result);

    /// <summary>
    /// The token is created already cancelled, so nothing has to cancel it later.
    /// </summary>
    private static CancellationToken Cancelled => new(canceled: true);

    [Fact]
    public async Task WorkWithSuccessOrFailure()
    {
        Result<int> two = Ok(2);
        Result<int> failed = Failure(Boom);
        // By implicit conversion, a plain value becomes Ok and an Exception becomes a failure.
        Result<string> converted = "text";
        Result<int> fromException = Boom;
        var log = new List<string>();

        Assert.True(two.IsOk && failed.IsFailed && converted.IsOk && fromException.IsFailed);
        Assert.Equal("Ok(2)", two.ToString());
        Assert.Equal(3, two.Match(x => x + 1, _ => 0));
        failed.Match(x => log.Add($"ok {x}"), e => log.Add(e.Message));
        failed.MatchError(e => log.Add($"error {e.Message}"));
        await failed.MatchError(e => { log.Add("async error"); return Task.CompletedTask; });
        Assert.Equal("Ok(4)", two.Map(x => x * 2).ToString());
        // When both results are Ok, the two-result Map combines their values: 2 + 3 = 5.
        Assert.Equal("Ok(5)", two.Map(Result<int>.Ok(3), (a, b) => a + b).ToString());
        Assert.Equal("Ok(2)", two.Bind(x => x > 1 ? Result<int>.Ok(x) : Failure<int>(Boom)).ToString());
        Assert.Equal("Ok(20)", (await two.Bind(x => Async(Ok(x * 10)))).ToString());
        // On Ok, Tap and Finally run and OnFailure is skipped, and each step returns a result, so
        // the calls chain.
        two.Tap(x => log.Add($"tap {x}")).OnFailure(e => log.Add("on failure")).Finally(() => log.Add("finally"));
        await failed.Tap(async x => { await Task.Yield(); log.Add($"tap {x}"); });
        await failed.OnFailure(e => { log.Add($"async on failure"); return Task.CompletedTask; });
        await two.Finally(() => { log.Add("async finally"); return Task.CompletedTask; });
        // This Ok overload takes a factory and stores the value it returns.
        Assert.Equal("Ok(7)", Result<int>.Ok(() => 7).ToString());

        Assert.Equal(["boom", "error boom", "async error", "tap 2", "finally", "async on failure", "async finally"], log);
        // Mapping a failure passes the same exception object along.
        Assert.Same(Boom, failed.Map(x => x * 2).Error);
        // Although two is Ok, the cancelled token makes Bind return an OperationCanceledException
        // failure.
        Assert.IsType<OperationCanceledException>(
            (await two.Bind(x => Async(Ok(x)), Cancelled)).Error);
    }

    [Fact]
    public async Task FailuresAndCancellationShortCircuitBeforeTheCallback()
    {
        Result<int> two = Ok(2);
        Result<int> failed = Boom;
        var calls = 0;

        // A failure never reaches Bind's callback, so calls stays 0 through this fact.
        Assert.Same(Boom, failed.Bind(x => { calls++; return Ok(x); }).Error);
        Assert.Same(Boom, (await failed.Bind(x => { calls++; return Async(Ok(x)); })).Error);
        Assert.IsType<OperationCanceledException>(
            (await failed.Bind(x => Async(Ok(x)), Cancelled)).Error);
        // With a cancelled token, OnFailure on an Ok result gives a cancellation failure instead
        // of passing the Ok through.
        Assert.IsType<OperationCanceledException>(
            (await two.OnFailure(e => { calls++; return Task.CompletedTask; }, Cancelled)).Error);
        // In the two-result Map, a failed left side wins; with an Ok left side, the next line
        // returns the right side's error.
        Assert.Same(Boom, failed.Map(Ok(3), (a, b) => a + b).Error);
        Assert.Equal("other", two.Map(Failure<int>(new Exception("other")), (a, b) => a + b).Match(_ => "", e => e.Message));
        Assert.Equal(0, calls);
    }

    [Fact]
    public async Task ChainAsyncResults()
    {
        var two = Async(Ok(2));
        var failed = Async(Failure<int>(Boom));
        var log = new List<string>();

        Assert.Equal("Ok(6)", (await two.Bind(x => Async(Ok(x * 3)))).ToString());
        Assert.Equal("Ok(3)", (await two.Bind(x => Ok(x + 1))).ToString());
        Assert.Equal("Ok(4)", (await two.Map(x => x * 2)).ToString());
        Assert.Equal("Ok(5)", (await two.Map(async x => { await Task.Yield(); return x + 3; })).ToString());
        Assert.Equal("Ok(2)", (await Ok(1).Map(x => Task.FromResult(x + 1), CancellationToken.None)).ToString());
        await failed.Match(x => { log.Add($"ok {x}"); return Task.CompletedTask; }, e => { log.Add(e.Message); return Task.CompletedTask; });
        Assert.Equal("ok 2", await two.Match(x => Task.FromResult($"ok {x}"), e => Task.FromResult(e.Message)));
        await failed.MatchError(e => { log.Add($"error {e.Message}"); return Task.CompletedTask; });
        await two.Tap(x => log.Add($"tap {x}"));
        await two.Tap(async x => { await Task.Yield(); log.Add($"async tap {x}"); });
        await failed.OnFailure(e => log.Add("on failure"));
        await failed.OnFailure(async e => { await Task.Yield(); log.Add("async on failure"); });
        await failed.Finally(() => log.Add("finally"));
        await two.Finally(() => { log.Add("async finally"); return Task.CompletedTask; });
        await failed.Ignore();
        // Aggregate joins the sequences held by Ok results: [1] and [2, 3] give [1, 2, 3].
        Assert.Equal([1, 2, 3], new[] { Ok<IEnumerable<int>>([1]), Ok<IEnumerable<int>>([2, 3]) }.Aggregate().Match(x => x, _ => []));

        Assert.Equal(["boom", "error boom", "tap 2", "async tap 2", "on failure", "async on failure", "finally", "async finally"], log);
        // An exception thrown inside Map's function is caught and becomes a failure.
        Assert.Equal("fails", (await two.Map(x => x > 0 ? throw new Exception("fails") : x)).Match(_ => "", e => e.Message));
        // With a cancelled token, Match takes the error branch with an OperationCanceledException
        // even though the source is Ok.
        Assert.Equal("cancelled", await two.Match(x => Task.FromResult("ok"), e => Task.FromResult(e is OperationCanceledException ? "cancelled" : ""), Cancelled));
    }

    [Fact]
    public void SequenceAndAggregateStopAtTheFirstFailure()
    {
        var second = new Exception("second");
        var enumerated = 0;
        // The iterator counts how far it has been pulled.
        IEnumerable<Result<int>> Results()
        {
            enumerated++;
            yield return Ok(1);
            enumerated++;
            yield return second;
            enumerated++;
            yield return Boom;
        }

        // Sequence stops at the first failure, second; enumerated is 2, so the iterator is never
        // resumed and Boom is never reached.
        Assert.Same(second, Results().Sequence().Error);
        Assert.Equal(2, enumerated);
        // Aggregate returns the first failure in order, Boom, not the later second.
        Assert.Same(Boom, new[] { Ok<IEnumerable<int>>([1]), Boom, second }.Aggregate().Error);
        Assert.Equal([1, 2], new[] { Ok(1), Ok(2) }.Sequence().Match(x => x, _ => []));
        // An empty input sequences to Ok with no items.
        Assert.Empty(Array.Empty<Result<int>>().Sequence().Match(x => x, _ => [1]));
    }

    [Fact]
    public async Task TokensAreCheckedBeforeTheSourceExceptInMatchError()
    {
        // Awaiting this already-faulted task would throw Boom.
        var faulted = Task.FromException<Result<int>>(Boom);
        Exception? reported = null;

        // With a cancelled token, Bind, Map and Tap return a cancellation failure before awaiting
        // the faulted source, so Boom never surfaces.
        var bound = await faulted.Bind(x => Ok(x), Cancelled);
        Assert.IsType<OperationCanceledException>(bound.Error);
        Assert.IsType<OperationCanceledException>((await faulted.Map(x => x, Cancelled)).Error);
        Assert.IsType<OperationCanceledException>((await faulted.Tap(x => { }, Cancelled)).Error);

        // MatchError awaits the source first, so Boom escapes as a thrown exception and the
        // callback never runs.
        await Assert.ThrowsAsync<InvalidOperationException>(
            () => faulted.MatchError(e => { reported = e; return Task.CompletedTask; }, Cancelled));
        Assert.Null(reported);
        // On an Ok source, the cancelled token reaches the error callback as an
        // OperationCanceledException.
        await Async(Ok(1)).MatchError(e => { reported = e; return Task.CompletedTask; }, Cancelled);
        Assert.IsType<OperationCanceledException>(reported);
    }

    [Fact]
    public async Task TurnExceptionsIntoFailures()
    {
        var calls = 0;
        void Fail() => throw Boom;

        Assert.Equal("Ok(3)", TryCatch(() => int.Parse("3")).ToString());
        Assert.IsType<FormatException>(TryCatch(() => int.Parse("x")).Error);
        // The Action overload gives Ok(Unit), which prints as Ok(()).
        Assert.Equal("Ok(())", TryCatch(() => { calls++; }).ToString());
        Assert.Same(Boom, TryCatch(Fail).Error);
        Assert.Equal("Ok(4)", (await TryCatch(() => Task.FromResult(4))).ToString());
        Assert.Equal("Ok(5)", (await TryCatch(() => Async(Ok(5)))).ToString());
        // An exception thrown after an await is captured as a failure too.
        Assert.Same(Boom, (await TryCatch(async () => { await Task.Yield(); calls++; throw Boom; })).Error);
        Assert.Same(Boom, (await TryCatch(() => Task.FromException<int>(Boom), CancellationToken.None)).Error);
        Assert.Same(Boom, (await TryCatch<int>(() => throw Boom, CancellationToken.None)).Error);
        Assert.Equal("Ok(())", (await TryCatch(() => { calls++; return Task.CompletedTask; }, CancellationToken.None)).ToString());
        // A Func<Task> that throws before returning any task is still caught.
        Assert.Same(Boom, (await TryCatch((Func<Task>)(() => throw Boom))).Error);
        // calls counts the three successful invocations in this block.
        Assert.Equal(3, calls);

        // With a cancelled token, none of these three delegates runs, so calls stays at 3.
        Assert.IsType<OperationCanceledException>((await TryCatch(() => { calls++; return Task.FromResult(1); }, Cancelled)).Error);
        Assert.IsType<OperationCanceledException>((await TryCatch(() => { calls++; return Async(Ok(1)); }, Cancelled)).Error);
        Assert.IsType<OperationCanceledException>((await TryCatch(() => { calls++; return Task.CompletedTask; }, Cancelled)).Error);
        Assert.Equal(3, calls);
    }
}
