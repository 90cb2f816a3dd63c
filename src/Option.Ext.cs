using System;
using System.Threading.Tasks;

namespace FunctionalProgramming;

public static class OptionExtensions
{
  #region OptionExtensions

  /// <summary>
  /// Converts a Task containing a value into a Task containing an Option.
  /// </summary>
  /// <param name="task">The Task containing a value.</param>
  /// <typeparam name="TValue">The type of the value in the task.</typeparam>
  /// <returns>A Task containing an Option created from the task's result.</returns>
  public static async Task<Option<TValue>> AsOption<TValue>(this Task<TValue> task) =>
    await task.ConfigureAwait(false);

  /// <summary>
  /// Converts a Task containing a nullable value into a Task containing an Option.
  /// </summary>
  /// <param name="task">The Task containing a nullable value.</param>
  /// <typeparam name="TValue">The type of the value in the task.</typeparam>
  /// <returns>A Task containing an Option of the same type, with Some if the task's result is not null, and None otherwise.</returns>
  public static async Task<Option<TValue>> AsOption<TValue>(this Task<TValue?> task) where TValue : struct =>
    await task.ConfigureAwait(false) is { } value
      ? Prelude.Some(value)
      : (Option<TValue>)Prelude.None;

  /// <summary>
  /// Converts the given value into an Option type.
  /// </summary>
  /// <param name="value">The value to convert.</param>
  /// <typeparam name="TValue">The type of the value.</typeparam>
  /// <returns>An Option containing the value if it is not null, or None otherwise.</returns>
  public static Option<TValue> AsOption<TValue>(this TValue? value) where TValue : struct =>
    value.HasValue ? Prelude.Some(value.Value) : (Option<TValue>)Prelude.None;

  /// <summary>
  /// Converts an object to an Option type.
  /// </summary>
  /// <param name="value">The object to convert.</param>
  /// <typeparam name="TValue">The type of the value.</typeparam>
  /// <returns>An Option created from the object cast to the value type.</returns>
  public static Option<TValue> AsOption<TValue>(this object value) where TValue : class =>
    (value as TValue).AsOption();

  /// <summary>
  /// Converts a value into an Option.
  /// </summary>
  /// <typeparam name="TValue">The type of the value.</typeparam>
  /// <param name="value">The value.</param>
  /// <returns>
  /// An Option created from the value.
  /// </returns>
  public static Option<TValue> AsOption<TValue>(this TValue value) =>
    value;

  /// <summary>
  /// Both the Option task and the branch task are awaited, so the result is the branch's value, not
  /// a nested task.
  /// </summary>
  public static async Task<TR> Match<T, TR>(this Task<Option<T>> optionTask,
    Func<T, Task<TR>> some, Func<Task<TR>> none) =>
    await (await optionTask.ConfigureAwait(false))
      .Match(some, none)
      .ConfigureAwait(false);

  /// <summary>
  /// Matches the Option object and performs an action based on whether it contains a value or not.
  /// </summary>
  /// <typeparam name="T">The type of the value inside the Option.</typeparam>
  /// <typeparam name="TR">The return type of the action.</typeparam>
  /// <param name="optionTask">The task that returns an Option object.</param>
  /// <param name="some">The action to be performed if the Option contains a value.</param>
  /// <param name="none">The action to be performed if the Option is none.</param>
  /// <returns>A task representing the result of the action.</returns>
  public static async Task<TR> Match<T, TR>(this Task<Option<T>> optionTask,
    Func<T, TR> some, Func<TR> none) =>
    (await optionTask.ConfigureAwait(false)).Match(some, none);

  public static async Task Match<T>(this Task<Option<T>> optionTask,
    Func<T, Task> some, Func<Task> none) =>
    await (await optionTask.ConfigureAwait(false)).Match(some, none).ConfigureAwait(false);

  /// <summary>
  /// Matches the Option produced by the given Task and runs the corresponding action.
  /// </summary>
  public static async Task Match<T>(this Task<Option<T>> optionTask, Action<T> some, Action none) =>
    (await optionTask.ConfigureAwait(false)).Match(some, none);

  /// <summary>
  /// The same callback runs whether or not a value is present; the value itself is discarded.
  /// </summary>
  public static async Task MatchAll<T>(this Task<Option<T>> optionTask, Func<Task> all) =>
    await (await optionTask.ConfigureAwait(false)).Match(_ => all(), all).ConfigureAwait(false);

  /// <summary>
  /// Runs all once in either case, after the Option task completes.
  /// </summary>
  public static async Task MatchAll<T>(this Task<Option<T>> optionTask, Action all) =>
    (await optionTask.ConfigureAwait(false)).Match(_ => all(), all);

  /// <summary>
  /// Runs the action only for None and always returns the same Option, so it can sit in the middle
  /// of a chain.
  /// </summary>
  public static Option<T> IfNone<T>(this Option<T> @this, Action none)
  {
    if (!@this.IsSome) none();
    return @this;
  }

  /// <summary>
  /// The returned task completes after the none callback finishes; for Some it completes at once
  /// with the input Option.
  /// </summary>
  public static async Task<Option<T>> IfNone<T>(this Option<T> @this, Func<Task> none)
  {
    if (!@this.IsSome) await none();
    return @this;
  }
  
  /// <summary>
  /// The callback is awaited before the Option is returned, so anything after this in the chain
  /// runs after the side effect.
  /// </summary>
  public static async Task<Option<T>> IfNone<T>(this Task<Option<T>> optionTask, Func<Task> none)
  {
    var opt = await optionTask.ConfigureAwait(false);
    if (!opt.IsSome) await none().ConfigureAwait(false);
    return opt;
  }
  
  public static async Task<Option<T>> IfNone<T>(this Task<Option<T>> optionTask, Action none)=>
    (await optionTask.ConfigureAwait(false)).IfNone(none);

  /// <summary>
  /// Gets the value of an option if it exists, otherwise returns a default value.
  /// </summary>
  /// <typeparam name="T">The type of the value to return.</typeparam>
  /// <param name="opt">The option object.</param>
  /// <param name="defaultValue">The default value to return if the option does not exist.</param>
  /// <returns>The value of the option if it exists, otherwise the default value.</returns>
  public static T GetOrElse<T>(this Option<T> opt, T defaultValue) => opt.Match(t => t, () => defaultValue);


  /// <summary>
  /// Gets the value contained in the Option if it exists, otherwise returns a default value.
  /// </summary>
  /// <typeparam name="T">The type of the value stored in the Option.</typeparam>
  /// <param name="opt">The Option object.</param>
  /// <param name="defaultValue">The default value to return if the Option is empty.</param>
  /// <returns>The value contained in the Option if it exists, otherwise the default value.</returns>
  public static Task<T> GetOrElse<T>(this Task<Option<T>> opt, T defaultValue) =>
    opt.Match(t => t, () => defaultValue);

  /// <summary>
  /// The null check runs eagerly, so a missing fallback throws even when the Option is Some and
  /// fallback would never be called.
  /// </summary>
  public static T GetOrElse<T>(this Option<T> opt, Func<T> fallback)
  {
    ArgumentNullException.ThrowIfNull(fallback);
    return opt.Match(t => t, fallback);
  }

  public static Task<T> GetOrElse<T>(this Task<Option<T>> opt, Func<T> fallback) =>
    opt.Match(t => t, fallback);

  /// <summary>
  /// Throws InvalidOperationException with no message for None; use ValueOrThrow to supply a
  /// specific exception.
  /// </summary>
  public static T Unwrap<T>(this Option<T> @this) =>
    @this.Match(some => some, () => throw new InvalidOperationException());

  public static async Task<T> Unwrap<T>(this Task<Option<T>> optionTask) =>
    (await optionTask.ConfigureAwait(false)).Unwrap();

  /// <summary>
  /// The factory is called only for None, so building the exception costs nothing when a value is
  /// present.
  /// </summary>
  public static T ValueOrThrow<T>(this Option<T> @this, Func<Exception> exceptionFactory) =>
    @this.Match(some => some, () => throw exceptionFactory());

  public static async Task<T> ValueOrThrow<T>(this Task<Option<T>> optionTask, Func<Exception> exceptionFactory) =>
    (await optionTask.ConfigureAwait(false)).ValueOrThrow(exceptionFactory);

  /// <summary>
  /// None becomes an already-completed task holding None, so func is never invoked and no extra
  /// asynchronous work starts.
  /// </summary>
  public static async Task<Option<TR>> Bind<T, TR>(this Task<Option<T>> task, Func<T, Task<Option<TR>>> func)
  {
    return await (await task.ConfigureAwait(false))
      .Match(func, () => Task.FromResult<Option<TR>>(Prelude.None))
      .ConfigureAwait(false);
  }


  /// <summary>
  /// Binds the value of an Option object to a function and returns a new Option object.
  /// </summary>
  /// <typeparam name="T">The type of the value in the Option object.</typeparam>
  /// <typeparam name="TR">The type of the value in the new Option object.</typeparam>
  /// <param name="task">The task that returns an Option object.</param>
  /// <param name="func">The function to be applied to the value of the Option object.</param>
  /// <returns>A new Option object containing the result of the function application.</returns>
  public static async Task<Option<TR>> Bind<T, TR>(this Task<Option<T>> task, Func<T, Option<TR>> func)
  {
    return (await task.ConfigureAwait(false)).Match(func, () => Prelude.None);
  }

  /// <summary>
  /// Binds an Option to a function that returns a new Option.
  /// </summary>
  /// <param name="option">The Option to bind.</param>
  /// <param name="func">The function to apply to the value stored in the Option.</param>
  /// <returns>A new Option representing the result of applying the function to the value stored in the input Option.</returns>
  public static Task<Option<TR>> Bind<T, TR>(this Option<T> option, Func<T, Task<Option<TR>>> func) =>
    option.Match(func, () => Task.FromResult<Option<TR>>(Prelude.None));


  /// <summary>
  /// Maps an option value to another option value.
  /// </summary>
  /// <typeparam name="T">The type of the original option value.</typeparam>
  /// <typeparam name="TR">The type of the mapped option value.</typeparam>
  /// <param name="opt">The original option value.</param>
  /// <param name="func">The mapping function.</param>
  /// <returns>An option with the mapped value, or None if the original option is None.</returns>
  public static Option<TR> Map<T, TR>(this Option<T> opt, Func<T, TR> func)
    => opt.Match(t => (Option<TR>)func(t), () => Prelude.None);


  /// <summary>
  /// Maps the Option<T> to an Option<TR> using a transformation function.
  /// </summary>
  /// <typeparam name="T">The input option type.</typeparam>
  /// <typeparam name="TR">The output option type.</typeparam>
  /// <param name="opt">The input option.</param>
  /// <param name="func">The transformation function.</param>
  /// <returns>An Option<TR> obtained by applying the transformation function to the input option.</returns>
  public static Option<TR> Map<T, TR>(this Option<T> opt, Func<T, TR?> func) where TR : struct =>
    opt.Match<Option<TR>>(t => func(t) is { } tr ? tr : Prelude.None, () => Prelude.None);

  /// <summary>
  /// Maps the value of an option task to a new value using the provided function.
  /// </summary>
  /// <typeparam name="T">The type of the original value.</typeparam>
  /// <typeparam name="TR">The type of the mapped value.</typeparam>
  /// <param name="task">The option task to map.</param>
  /// <param name="func">The mapping function.</param>
  /// <returns>A task that represents the mapped option value.</returns>
  public static async Task<Option<TR>> Map<T, TR>(this Task<Option<T>> task, Func<T, Task<TR?>> func)
    where TR : struct
  {
    var option = await task.ConfigureAwait(false);
    // Returning early means func is never called for None, so the async mapping runs at most once
    // and only on a present value.
    if (!option.IsSome) return Prelude.None;
    // The None branch here is never reached because of the IsSome check above; Match is only used
    // to pull the value out, and default(T) just satisfies the signature.
    var r = await func(option.Match(x => x, () => default(T)!)).ConfigureAwait(false);
    // A null result from func collapses to None, so Some never holds a missing struct value; for
    // example, func returning null for 5 gives None, while returning 7 gives Some(7).
    return r is { } tr ? tr : Prelude.None;
  }

  /// <summary>
  /// Executes the mapping function on the value inside a task, wrapped in an option,
  /// and returns the result wrapped in another option.
  /// </summary>
  /// <typeparam name="T">The type of the value inside the task.</typeparam>
  /// <typeparam name="TR">The type of the resulting value.</typeparam>
  /// <param name="task">The task containing a value.</param>
  /// <param name="func">The asynchronous function to apply on the value inside the task.</param>
  /// <returns>A task containing an option of the resulting value.</returns>
  public static async Task<Option<TR>> Map<T, TR>(this Task<Option<T>> task, Func<T, Task<TR>> func)
  {
    var option = await task.ConfigureAwait(false);
    // The Some branch awaits func before converting, so the cast sees the finished value, not the
    // Task; None short-circuits with an already-completed task.
    return await option.Match(async v => (Option<TR>)await func(v).ConfigureAwait(false),
      () => Task.FromResult<Option<TR>>(Prelude.None));
  }

  /// <summary>
  /// Maps an Option of type T to an Option of type TR using the provided function.
  /// </summary>
  /// <typeparam name="T">The type of the input Option.</typeparam>
  /// <typeparam name="TR">The type of the mapped Option.</typeparam>
  /// <param name="task">The Task containing the input Option.</param>
  /// <param name="func">The mapping function.</param>
  /// <returns>A Task containing the mapped Option.</returns>
  public static async Task<Option<TR>> Map<T, TR>(this Task<Option<T>> task, Func<T, TR?> func) where TR : struct =>
    (await task.ConfigureAwait(false))
    .Match<Option<TR>>(t => func(t) is { } tr ? tr : Prelude.None, () => Prelude.None);

  /// <summary>
  /// Maps the value of an option to another value using the given function and returns a new option.
  /// </summary>
  /// <typeparam name="T">The type of the original value.</typeparam>
  /// <typeparam name="TR">The type of the mapped value.</typeparam>
  /// <param name="task">The option task to map.</param>
  /// <param name="func">The function used to map the value.</param>
  /// <returns>A new option with the mapped value if the original option has a value; otherwise, an empty option.</returns>
  public static async Task<Option<TR>> Map<T, TR>(this Task<Option<T>> task, Func<T, TR> func)
  {
    return (await task.ConfigureAwait(false))
      .Match(v => (Option<TR>)func(v), () => Prelude.None);
  }

  #endregion


  /// <summary>
  /// Unlike Apply, a missing argument calls none to produce a result, while a missing function
  /// still gives None without calling none.
  /// </summary>
  internal static Option<TR> ApplyOrElse<T, TR>(this Option<Func<T, TR>> @this, Option<T> arg,
    Func<TR> none) =>
    @this.Match(func =>
      arg.Match(val => Prelude.Some(func(val)), () => (Option<TR>)none()), () => Prelude.None);


  /// <summary>
  /// The function is applied only when both it and the argument are present; either one missing
  /// gives None.
  /// </summary>
  internal static Option<TR> Apply<T, TR>(this Option<Func<T, TR>> @this, Option<T> arg) =>
    @this.Match(func =>
      arg.Match(val => Prelude.Some(func(val)), () => Prelude.None), () => Prelude.None);


  /// <summary>
  /// Executes a function with the result of an async operation, and returns an Option containing the original value.
  /// </summary>
  /// <typeparam name="T">The type of the value.</typeparam>
  /// <param name="task">The task that returns an Option containing the value.</param>
  /// <param name="func">The function to execute.</param>
  /// <returns>An Option containing the original value if the function execution was successful, otherwise None.</returns>
  public static Task<Option<T>> Tap<T>(this Task<Option<T>> task, Func<T, Task> func)
    => task.Match(t => TaskEx.Pure(func(t), Prelude.Some(t)),
      () => Task.FromResult<Option<T>>(Prelude.None));


  /// <summary>
  /// The action runs only when the Option is Some; None passes straight through and the action is
  /// never invoked.
  /// </summary>
  public static Task<Option<T>> Tap<T>(this Task<Option<T>> task, Action<T> func)
    => task.Match(t =>
        {
          func(t);
          return Task.FromResult<Option<T>>(Prelude.Some(t));
        },
        () => Task.FromResult<Option<T>>(Prelude.None));


  /// <summary>
  /// Ignores an Option object in a task and performs no action.
  /// </summary>
  /// <typeparam name="T">The type of the value inside the Option object.</typeparam>
  /// <param name="task">The task that returns an Option object.</param>
  /// <returns>
  /// A task representing the asynchronous operation.
  /// </returns>
  public static Task Ignore<T>(this Task<Option<T>> task)
    => task.Match(_ => Task.CompletedTask, () => Task.CompletedTask);

  /// <summary>
  /// Returns the given option if it contains a value, otherwise returns the provided other option.
  /// </summary>
  /// <typeparam name="T">The type of the value contained in the option.</typeparam>
  /// <param name="this">The option to evaluate.</param>
  /// <param name="other">The option to return if `this` is empty.</param>
  /// <returns>The given option if it contains a value, otherwise the provided other option.</returns>
  public static Option<T> OrElse<T>(this Option<T> @this, Option<T> other) => @this.Match(_ => @this, () => other);

  /// <summary>
  /// If the given `Option` has no value, evaluates and returns the result of the given fallback function.
  /// Otherwise, returns the existing value of the given `Option`.
  /// </summary>
  /// <typeparam name="T">The type of value contained in the `Option`.</typeparam>
  /// <param name="this">The `Option` to evaluate.</param>
  /// <param name="other">The fallback function to evaluate if `this` has no value.</param>
  /// <returns>The given `Option` if it has a value, otherwise the result of evaluating the provided fallback function.</returns>
  public static Option<T> OrElse<T>(this Option<T> @this, Func<Option<T>> other) => @this.Match(_ => @this, other);


  /// <summary>
  /// Executes the fallback function if the given task returns an empty option.
  /// </summary>
  /// <typeparam name="T">The type of the option value.</typeparam>
  /// <param name="this">The task to be evaluated.</param>
  /// <param name="other">The fallback function to execute when the task returns an empty option.</param>
  /// <returns>The task itself if it contains a non-empty option, otherwise the result of the fallback function.</returns>
  public static Task<Option<T>> OrElse<T>(this Task<Option<T>> @this, Func<Option<T>> other)
    => @this.Match(_ => @this, () => Task.FromResult(other()));


  /// <summary>
  /// Exactly one of then or otherwise runs per Some value, chosen by predicate; for None neither
  /// the predicate nor either branch is called, and the Option is returned unchanged.
  /// </summary>
  public static Option<T> IfElse<T>(this Option<T> @this, Func<T, bool> predicate, Action<T> then,
    Action<T> otherwise) => @this.Tap(t =>
  {
    if (predicate(t)) then(t);
    else otherwise(t);
  });


  public static Task<Option<T>> IfElse<T>(this Task<Option<T>> @this, Func<T, bool> predicate, Action<T> then,
    Action<T> otherwise) => @this.Tap(t =>
  {
    if (predicate(t)) then(t);
    else otherwise(t);
  });

  /// <summary>
  /// Awaiting inside the lambda makes the returned task finish only after whichever branch ran has
  /// completed.
  /// </summary>
  public static Task<Option<T>> IfElse<T>(this Option<T> @this, Func<T, bool> predicate, Func<T, Task> then,
    Func<T, Task> otherwise) => @this.Tap(async t =>
  {
    if (predicate(t))
      await then(t);
    else
      await otherwise(t);
  });


  /// <summary>
  /// The chosen branch task is handed to Tap directly instead of awaited in a lambda, so completion
  /// and failure still flow through Tap.
  /// </summary>
  public static Task<Option<T>> IfElse<T>(this Task<Option<T>> @this, Func<T, bool> predicate, Func<T, Task> then,
    Func<T, Task> otherwise) => @this.Tap(t =>
    predicate(t)
      ? then(t)
      : otherwise(t));

  public static Option<T> If<T>(this Option<T> @this, Func<T, bool> predicate, Action<T> then) =>
    @this.Tap(t =>
    {
      if (predicate(t)) then(t);
    });


  /// <summary>
  /// A false predicate substitutes a completed task so Tap always gets a Task to await.
  /// </summary>
  public static Task<Option<T>> If<T>(this Task<Option<T>> @this, Func<T, bool> predicate, Func<T, Task> then) =>
    @this.Tap(t => predicate(t) ? then(t) : Task.CompletedTask);


  public static Task<Option<T>> If<T>(this Task<Option<T>> @this, Func<T, bool> predicate, Action<T> then) =>
    @this.Tap(t =>
    {
      if (predicate(t)) then(t);
    });

  /// <summary>
  /// The predicate is awaited before then runs, so then sees the value only after the asynchronous
  /// check says true.
  /// </summary>
  public static Task<Option<T>> If<T>(this Task<Option<T>> @this, Func<T, Task<bool>> predicate, Action<T> then) =>
    @this.Tap(async t =>
    {
      if (await predicate(t)) then(t);
    });

  public static Task<Option<T>> If<T>(this Option<T> @this, Func<T, bool> predicate, Func<T, Task> then) =>
    @this.Tap(async t =>
    {
      if (predicate(t)) await then(t);
    });

  /// <summary>
  /// Both the check and the action are awaited in order, so the returned task completes after then
  /// finishes, or right after a false check.
  /// </summary>
  public static Task<Option<T>> If<T>(this Option<T> @this, Func<T, Task<bool>> predicate, Func<T, Task> then) =>
    @this.Tap(async t =>
    {
      if (await predicate(t)) await then(t);
    });


  /// <summary>
  /// Returns the original Option rather than re-wrapping the value, so a passing predicate leaves
  /// the Option exactly as it came in.
  /// </summary>
  public static Task<Option<T>> Where<T>(this Option<T> @this, Func<T, Task<bool>> predicate) =>
    @this.Match(async t => await predicate(t).ConfigureAwait(false)
        ? @this
        : Prelude.None,
      () => Task.FromResult<Option<T>>(Prelude.None));


  /// <summary>
  /// The predicate sees the unwrapped value, but a true result re-awaits the original task to
  /// return the whole Option; a task that already completed yields the same result again, so the
  /// source is not re-run.
  /// </summary>
  public static Task<Option<T>> Where<T>(this Task<Option<T>> @this, Func<T, Task<bool>> predicate) =>
    @this.Match(async t => await predicate(t).ConfigureAwait(false)
        ? await @this.ConfigureAwait(false)
        : Prelude.None,
      () => Task.FromResult<Option<T>>(Prelude.None));


  /// <summary>
  /// Same shape as the async-predicate overload: on a true predicate the already-completed source
  /// task is awaited a second time to hand back its Option unchanged, and a false predicate or None
  /// gives None.
  /// </summary>
  public static Task<Option<T>> Where<T>(this Task<Option<T>> @this, Func<T, bool> predicate) =>
    @this.Match(async t => predicate(t) ? await @this.ConfigureAwait(false) : Prelude.None,
      () => Task.FromResult<Option<T>>(Prelude.None));
}
