using static FunctionalProgramming.Prelude;

namespace FunctionalProgramming;

/// <summary>
/// Provides extension methods for working with Result and Task
/// to facilitate functional programming patterns.
/// </summary>
public static class ResultExtensions
{
    /// <summary>
    /// Binds a task result to a function that returns a task result.
    /// </summary>
    /// <param name="resultTask">The input task result.</param>
    /// <param name="func">The function to apply to the successful value.</param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="TValue">The type of the input value.</typeparam>
    /// <typeparam name="TResult">The type of the output value.</typeparam>
    /// <returns>A task containing the result of the function or the error.</returns>
    /// <remarks>
    /// This method allows chaining of asynchronous operations that may fail,
    /// propagating the failure state automatically.
    /// 
    /// Example:
    /// <code>
    /// var result = await GetUserAsync(id)
    ///     .Bind(user => ValidateUserAsync(user))
    ///     .Bind(user => SaveUserAsync(user));
    /// </code>
    /// </remarks>
    public static async Task<Result<TResult>> Bind<TValue, TResult>(
        this Task<Result<TValue>> resultTask,
        Func<TValue, Task<Result<TResult>>> func,
        CancellationToken token = default)
    {
        // The token is checked once, before awaiting the source, so a cancellation that arrives
        // later does not stop func from running. A cancelled token returns a failed result and
        // never awaits resultTask, so a fault in that task goes unobserved.
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        // A faulted resultTask rethrows here instead of turning into a failed result, so only
        // failures carried inside Result take the short-circuit path.
        var result = await resultTask.ConfigureAwait(false);
        // An exception thrown by func is not caught and escapes as a faulted task; only the Map
        // overloads wrap the callback in TryCatch.
        return result.IsFailed
            ? result.Error
            : await func(result.Value).ConfigureAwait(false);
    }

    /// <summary>
    /// Binds a task result to a synchronous function that returns a result.
    /// </summary>
    /// <param name="resultTask">The input task result.</param>
    /// <param name="func">The synchronous function to apply to the successful value.</param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="TValue">The type of the input value.</typeparam>
    /// <typeparam name="TResult">The type of the output value.</typeparam>
    /// <returns>A task containing the result of the function or the error.</returns>
    public static async Task<Result<TResult>> Bind<TValue, TResult>(
        this Task<Result<TValue>> resultTask,
        Func<TValue, Result<TResult>> func,
        CancellationToken token = default)
    {
        // Same single up-front cancellation check as the async Bind; func runs synchronously on
        // whatever thread resumes after the await.
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        var result = await resultTask.ConfigureAwait(false);
        return result.IsFailed
            ? result.Error
            : func(result.Value);
    }

    /// <summary>
    /// Transforms a task result containing a value into a task result
    /// containing a new value by applying an asynchronous function.
    /// </summary>
    /// <param name="resultTask">The input task result.</param>
    /// <param name="func">The async function to transform the value.</param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="TValue">The type of the input value.</typeparam>
    /// <typeparam name="TResult">The type of the output value.</typeparam>
    /// <returns>
    /// A task containing a successful result with transformed value
    /// or a failure if an exception occurs.
    /// </returns>
    /// <remarks>
    /// This method maps the successful value of the task result
    /// using the provided function.
    /// 
    /// Example:
    /// <code>
    /// var result = await GetUserAsync(1)
    ///     .Map(user => FormatUserAsync(user));
    /// </code>
    /// </remarks>
    public static async Task<Result<TResult>> Map<TValue, TResult>(
        this Task<Result<TValue>> resultTask,
        Func<TValue, Task<TResult>> func,
        CancellationToken token = default)
    {
        // The token is passed to TryCatch as well, so it can still affect the mapping after the
        // source result arrives, unlike Bind.
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        var result = await resultTask.ConfigureAwait(false);
        // The callback goes through TryCatch, so a plain value from func becomes a success result,
        // and an exception it throws can come back as a failed result instead of a faulted task.
        return result.IsFailed
            ? result.Error
            : await TryCatch(() => func(result.Value), token).ConfigureAwait(false);
    }

    /// <summary>
    /// Transforms a task result containing a value into a task result
    /// containing a new value by applying a synchronous function.
    /// </summary>
    /// <param name="resultTask">The input task result.</param>
    /// <param name="func">The function to transform the value.</param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="TValue">The type of the input value.</typeparam>
    /// <typeparam name="TResult">The type of the output value.</typeparam>
    /// <returns>
    /// A task containing a successful result with transformed value
    /// or a failure if an exception occurs.
    /// </returns>
    public static async Task<Result<TResult>> Map<TValue, TResult>(
        this Task<Result<TValue>> resultTask,
        Func<TValue, TResult> func,
        CancellationToken token = default)
    {
        // The synchronous TryCatch overload gets no token, so once the source result has arrived,
        // cancellation can no longer stop func.
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        var result = await resultTask.ConfigureAwait(false);
        return result.IsFailed
            ? result.Error
            : TryCatch(() => func(result.Value));
    }
    
    /// <summary>
    /// Transforms a result containing a value into a task result
    /// containing a new value by applying an asynchronous function.
    /// </summary>
    /// <param name="result">The input result.</param>
    /// <param name="func">The async function to transform the value.</param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="TValue">The type of the input value.</typeparam>
    /// <typeparam name="TResult">The type of the output value.</typeparam>
    /// <returns>
    /// A task containing a successful result with transformed value
    /// or a failure if an exception occurs.
    /// </returns>
    /// <remarks>
    /// This method maps the successful value of the result
    /// using the provided function.
    /// 
    /// Example:
    /// <code>
    /// var result = await GetUser(1)
    ///     .Map(user => FormatUserAsync(user));
    /// </code>
    /// </remarks>
    public static async Task<Result<TResult>> Map<TValue, TResult>(
        this Result<TValue> result,
        Func<TValue, Task<TResult>> func,
        CancellationToken token = default)
    {
        // The input result is already available, so the only await here is on func; the early
        // token check decides whether func runs at all.
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        return result.IsFailed
            ? result.Error
            : await TryCatch(() => func(result.Value), token).ConfigureAwait(false);
    }

    /// <summary>
    /// Executes one of two asynchronous handlers depending on whether
    /// the result represents a success or a failure.
    /// </summary>
    /// <param name="resultTask">The input task result to match against.</param>
    /// <param name="ok">Handler to invoke if the task completes successfully.</param>
    /// <param name="failure">Handler to invoke if the task has failed.</param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="T">The type of the task result value.</typeparam>
    /// <returns>A task representing the match operation.</returns>
    /// <remarks>
    /// This method allows side effects for both success and failure scenarios without returning a value.
    /// 
    /// Example:
    /// <code>
    /// await DoAsync()
    ///     .Match(
    ///         ok: value => Console.WriteLine($"Done: {value}"),
    ///         failure: ex => ReportError(ex)
    ///     );
    /// </code>
    /// </remarks>
    public static async Task Match<T>(
        this Task<Result<T>> resultTask,
        Func<T, Task> ok,
        Func<Exception, Task> failure,
        CancellationToken token = default)
    {
        // Cancellation is passed to the failure handler as a new OperationCanceledException, never
        // as a thrown exception, so callers need only one error path.
        if (token.IsCancellationRequested)
        {
            await failure(new OperationCanceledException());
            return;
        }

        // The handler awaits below omit ConfigureAwait(false), so they resume on the captured
        // context while the source await does not.
        var result = await resultTask.ConfigureAwait(false);
        if (result.IsFailed)
            await failure(result.Error);
        else
            await ok(result.Value);
    }

    /// <summary>
    /// Executes one of two asynchronous handlers depending on whether
    /// the result represents a success or a failure and returns a value.
    /// </summary>
    /// <param name="resultTask">The input task result to match against.</param>
    /// <param name="ok">Handler to invoke if the task completes successfully.</param>
    /// <param name="failure">Handler to invoke if the task has failed.</param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="T">The type of the task result value.</typeparam>
    /// <typeparam name="TR">The type of the output value.</typeparam>
    /// <returns>A task containing the result of either the success or failure handler.</returns>
    public static async Task<TR> Match<T, TR>(
        this Task<Result<T>> resultTask,
        Func<T, Task<TR>> ok,
        Func<Exception, Task<TR>> failure,
        CancellationToken token = default)
    {
        // The failure handler must be able to produce a TR from a cancellation error, because it
        // also serves as the cancelled return path.
        if (token.IsCancellationRequested)
            return await failure(new OperationCanceledException());

        var result = await resultTask.ConfigureAwait(false);
        return result.IsFailed
            ? await failure(result.Error)
            : await ok(result.Value);
    }

    /// <summary>
    /// Executes an asynchronous handler if the task result represents an error.
    /// </summary>
    /// <param name="resultTask">The input task result to inspect.</param>
    /// <param name="failure">Handler to invoke if the task has failed.</param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="T">The type of the task result value.</typeparam>
    /// <returns>A task representing the error handling operation.</returns>
    /// <remarks>
    /// Use this method when you only care about error cases. No action is taken if the result is OK.
    /// 
    /// Example:
    /// <code>
    /// await LoadConfigAsync()
    ///     .MatchError(
    ///         failure: ex => LogAsync("Config error: " + ex.Message)
    ///     );
    /// </code>
    /// </remarks>
    public static async Task MatchError<T>(
        this Task<Result<T>> resultTask,
        Func<Exception, Task> failure,
        CancellationToken token = default)
    {
        // Unlike the other methods, this awaits the source before checking the token, so the
        // source always completes and its faults surface before cancellation is considered.
        var result = await resultTask.ConfigureAwait(false);
        // A cancelled token reports cancellation even when the result succeeded, and the result's
        // own error is then not passed to the handler.
        if (token.IsCancellationRequested)
        {
            await failure(new OperationCanceledException());
            return;
        }

        if (result.IsFailed)
            await failure(result.Error);
    }

    /// <summary>
    /// Aggregates a collection of results, combining successful values
    /// into a single result.
    /// </summary>
    /// <param name="results">The input results collection.</param>
    /// <typeparam name="TValue">The type of the values in each result.</typeparam>
    /// <returns>
    /// A successful result containing all the values if all are successful,
    /// otherwise the first error encountered.
    /// </returns>
    /// <remarks>
    /// This method iterates through all results. If any result fails,
    /// the method returns the first failure. If all succeed, their values
    /// are combined into a new enumerable.
    /// 
    /// Example:
    /// <code>
    /// var userResults = new List&lt;Result&lt;IEnumerable&lt;User&gt;&gt;&gt; {
    ///     GetUser(1), GetUser(2), GetUser(3)
    /// };
    /// var allUsers = userResults.Aggregate();
    /// if (allUsers.IsOk) {
    ///     foreach (var user in allUsers.Value) Console.WriteLine(user.Name);
    /// }
    /// </code>
    /// </remarks>
    public static Result<IEnumerable<TValue>> Aggregate<TValue>(this IEnumerable<Result<IEnumerable<TValue>>> results)
    {
        // Nothing is yielded lazily: values are buffered, and a failure discards everything
        // gathered so far. An empty input produces a successful empty list.
        var list = new List<TValue>();
        foreach (var result in results)
        {
            // Enumeration stops at the first failure, so later results, and any lazy work that
            // produces them, are never evaluated.
            if (result.IsFailed)
                return result.Error;
            // AddRange enumerates each inner sequence right away, so a deferred inner query runs
            // here, and what it throws escapes instead of becoming a failure.
            list.AddRange(result.Value);
        }

        return list;
    }

    /// <summary>
    /// Combines a collection of results into a single result.
    /// If all results are OK, returns an OK result containing an enumerable of their values.
    /// Otherwise, returns the first encountered failure.
    /// </summary>
    /// <typeparam name="TValue">The type of the result values.</typeparam>
    /// <param name="results">The collection of results to sequence.</param>
    /// <returns>
    /// An OK result containing all successful values if all results are OK;
    /// otherwise, returns the first failed result.
    /// </returns>
    /// <example>
    /// <code>
    /// var results = new[]
    /// {
    ///     Result&lt;int&gt;.Ok(10),
    ///     Result&lt;int&gt;.Ok(20),
    ///     Result&lt;int&gt;.Ok(30)
    /// };
    ///
    /// var combined = results.Sequence();
    /// // combined.IsOk == true
    /// // combined.Value == [10, 20, 30]
    /// </code>
    /// </example>
    public static Result<IEnumerable<TValue>> Sequence<TValue>(this IEnumerable<Result<TValue>> results)
    {
        // Same short-circuit rule as Aggregate: the output keeps the input order, the first
        // failure wins, and empty input gives a successful empty list.
        var list = new List<TValue>();
        foreach (var result in results)
        {
            if (result.IsFailed)
                return result.Error;
            list.Add(result.Value);
        }

        return list;
    }

    /// <summary>
    /// Runs the action after the task whether the result is Ok or failed. If the task itself
    /// faults, the action is skipped, because no try/finally is used.
    /// </summary>
    public static async Task<Result<TValue>> Finally<TValue>(this Task<Result<TValue>> task, Func<Task> action)
    {
        var result = await task;
        // An exception from the action replaces the result, because it is thrown after the result
        // has been captured.
        await action();
        return result;
    }
    
    public static async Task<Result<TValue>> Finally<TValue>(this Task<Result<TValue>> task, Action action)
    {
        // The synchronous overload follows the same order: it awaits first, then runs the action,
        // then returns the result unchanged.
        var result = await task;
        action();
        return result;
    }

    /// <summary>
    /// Executes an asynchronous side-effect function if the task result is Ok,
    /// without altering the original result.
    /// </summary>
    /// <param name="resultTask">The input task result to observe.</param>
    /// <param name="action">
    /// An async function to execute with the success value.
    /// It receives the value but its return is ignored.
    /// </param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="TValue">The type of the result value.</typeparam>
    /// <returns>A task producing the original result (Ok or Failed).</returns>
    /// <remarks>
    /// Example:
    /// <code>
    /// var result = await FetchUserAsync()
    ///     .Tap(async user => await LogUserAsync(user));
    /// </code>
    /// </remarks>
    public static async Task<Result<TValue>> Tap<TValue>(
        this Task<Result<TValue>> resultTask,
        Func<TValue, Task> action,
        CancellationToken token = default)
    {
        // A cancelled token replaces the result with a cancellation failure, so Tap can change the
        // outcome even though the action never runs.
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        var result = await resultTask.ConfigureAwait(false);
        // A failed result skips the action and is passed through as the same instance.
        if (result.IsOk)
            await action(result.Value).ConfigureAwait(false);

        return result;
    }

    /// <summary>
    /// Executes a synchronous side-effect function if the task result is Ok,
    /// without altering the original result.
    /// </summary>
    /// <param name="resultTask">The input task result to observe.</param>
    /// <param name="action">A function to execute with the success value.</param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="TValue">The type of the result value.</typeparam>
    /// <returns>A task producing the original result (Ok or Failed).</returns>
    public static async Task<Result<TValue>> Tap<TValue>(
        this Task<Result<TValue>> resultTask,
        Action<TValue> action,
        CancellationToken token = default)
    {
        // Same cancellation rule as the async Tap: it is checked once, before the source is
        // awaited.
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        var result = await resultTask.ConfigureAwait(false);
        if (result.IsOk)
            action(result.Value);

        return result;
    }

    /// <summary>
    /// Executes an asynchronous side-effect function if the task result is Failed,
    /// without altering the original result.
    /// </summary>
    /// <param name="resultTask">The input task result to inspect for failures.</param>
    /// <param name="failure">
    /// An async function to execute with the error value.
    /// It receives the error but its return is ignored.
    /// </param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="T">The type of the result value.</typeparam>
    /// <returns>A task producing the original result (Ok or Failed).</returns>
    /// <remarks>
    /// Example:
    /// <code>
    /// var result = await FetchUserAsync()
    ///     .OnFailure(async err => await LogErrorAsync(err));
    /// </code>
    /// </remarks>
    public static async Task<Result<T>> OnFailure<T>(
        this Task<Result<T>> resultTask,
        Func<Exception, Task> failure,
        CancellationToken token = default)
    {
        // When cancelled, the failure handler is not invoked; the cancellation failure is just
        // returned to the next step in the chain.
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        var result = await resultTask.ConfigureAwait(false);
        if (result.IsFailed)
            await failure(result.Error).ConfigureAwait(false);

        return result;
    }

    /// <summary>
    /// Executes a synchronous side-effect function if the task result is Failed,
    /// without altering the original result.
    /// </summary>
    /// <param name="resultTask">The input task result to inspect for failures.</param>
    /// <param name="failure">A function to execute with the error value.</param>
    /// <param name="token">Optional cancellation token.</param>
    /// <typeparam name="T">The type of the result value.</typeparam>
    /// <returns>A task producing the original result (Ok or Failed).</returns>
    public static async Task<Result<T>> OnFailure<T>(
        this Task<Result<T>> resultTask,
        Action<Exception> failure,
        CancellationToken token = default)
    {
        // Same as the async OnFailure: the handler sees only errors carried inside the result,
        // never the cancellation produced here.
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        var result = await resultTask.ConfigureAwait(false);
        if (result.IsFailed)
            failure(result.Error);

        return result;
    }
    
    /// <summary>
    /// Discards the result of an asynchronous operation, returning only a completed task.
    /// Useful when you want to ignore the success or failure outcome of a Result-based task.
    /// </summary>
    /// <typeparam name="T">The type of the value inside the result.</typeparam>
    /// <param name="task">The asynchronous operation producing a Result.</param>
    /// <returns>
    /// A task that completes when the input operation completes, discarding its value.
    /// </returns>
    public static async Task Ignore<T>(this Task<Result<T>> task)
    {
        // A failed Result is dropped silently, but a faulted task still throws here.
        await task.ConfigureAwait(false);
    }
}
