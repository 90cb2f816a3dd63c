/*
 * Collects free helper functions. Fun overloads give lambdas a concrete delegate type and turn
 * Actions into Funcs returning Unit.Default. Some, None, Ok and Failure build Option and Result
 * values. TryCatch overloads run synchronous or asynchronous work and return any thrown exception
 * as a failed Result, relying on implicit conversions from a value and from Exception into
 * Result<T>. Curry splits multi-argument functions into chains of one-argument functions, which
 * Lift uses to combine several tasks.
 */
namespace FunctionalProgramming;

public static class Prelude
{
    /// <summary>
    /// Returns f unchanged, so a lambda passed here is typed as Func&lt;R&gt;.
    /// </summary>
    public static Func<R> Fun<R>(Func<R> f)
    {
        return f;
    }

    /// <summary>
    /// Adapts an Action to a Func: each call runs f and then returns Unit.Default, so it fits where
    /// a result is required.
    /// </summary>
    public static Func<Unit> Fun(Action f)
    {
        return () =>
        {
            f();
            return Unit.Default;
        };
    }

    public static Func<T1, R> Fun<T1, R>(Func<T1, R> f)
    {
        return f;
    }

    public static Func<T1, Unit> Fun<T1>(Action<T1> f)
    {
        return (t1) =>
        {
            f(t1);
            return Unit.Default;
        };
    }

    public static Func<T1, T2, R> Fun<T1, T2, R>(Func<T1, T2, R> f)
    {
        return f;
    }

    public static Func<T1, T2, Unit> Fun<T1, T2>(Action<T1, T2> f)
    {
        return (t1, t2) =>
        {
            f(t1, t2);
            return Unit.Default;
        };
    }



    public static Func<T1, T2, T3, R> Fun<T1, T2, T3, R>(Func<T1, T2, T3, R> f)
    {
        return f;
    }

    public static Func<T1, T2, T3, Unit> Fun<T1, T2, T3>(Action<T1, T2, T3> f)
    {
        return (t1, t2, t3) =>
        {
            f(t1, t2, t3);
            return Unit.Default;
        };
    }


    public static Func<T1, T2, T3, T4, R> Fun<T1, T2, T3, T4, R>(Func<T1, T2, T3, T4, R> f)
    {
        return f;
    }

    public static Func<T1, T2, T3, T4, Unit> Fun<T1, T2, T3, T4>(Action<T1, T2, T3, T4> f)
    {
        return (t1, t2, t3, t4) =>
        {
            f(t1, t2, t3, t4);
            return Unit.Default;
        };
    }

    public static Func<T1, T2, T3, T4, T5, R> Fun<T1, T2, T3, T4, T5, R>(Func<T1, T2, T3, T4, T5, R> f)
    {
        return f;
    }

    public static Func<T1, T2, T3, T4, T5, Unit> Fun<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> f)
    {
        return (t1, t2, t3, t4, t5) =>
        {
            f(t1, t2, t3, t4, t5);
            return Unit.Default;
        };
    }

    public static Func<T1, T2, T3, T4, T5, T6, R> Fun<T1, T2, T3, T4, T5, T6, R>(Func<T1, T2, T3, T4, T5, T6, R> f)
    {
        return f;
    }

    public static Func<T1, T2, T3, T4, T5, T6, Unit> Fun<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> f)
    {
        return (t1, t2, t3, t4, t5, t6) =>
        {
            f(t1, t2, t3, t4, t5, t6);
            return Unit.Default;
        };
    }

    public static Func<T1, T2, T3, T4, T5, T6, T7, R> Fun<T1, T2, T3, T4, T5, T6, T7, R>(Func<T1, T2, T3, T4, T5, T6, T7, R> f)
    {
        return f;
    }

    public static Func<T1, T2, T3, T4, T5, T6, T7, Unit> Fun<T1, T2, T3, T4, T5, T6, T7>(Action<T1, T2, T3, T4, T5, T6, T7> f)
    {
        return (t1, t2, t3, t4, t5, t6, t7) =>
        {
            f(t1, t2, t3, t4, t5, t6, t7);
            return Unit.Default;
        };
    }

    /// <summary>
    /// A null value is not mapped to None here, unlike the implicit conversion from a raw value,
    /// because the Some path ends in the Option constructor.
    /// </summary>
    public static Option<T> Some<T>(T value) => new Option.Some<T>(value);
    public static Option<Unit> Some() => new Option.Some<Unit>(Unit.Default);

    /// <summary>
    /// Converts to any Option&lt;T&gt; as that type's default, which is None.
    /// </summary>
    public static Option.None None => Option.None.Default;

    public static Result<T> Ok<T>(T value) => new Result<T>(value);

    public static Result.Failure Failure(Exception error) => new Result.Failure(error);
    public static Result<T> Failure<T>(Exception error) => new Result<T>(error);

    /// <summary>
    /// Any exception thrown by func, whether before its task is returned or while awaiting it, is
    /// returned as a failed Result.
    /// </summary>
    public static async Task<Result<T>> TryCatch<T>(Func<Task<Result<T>>> func)
    {
        try
        {
            return await func();
        }
        catch (Exception e)
        {
            return e;
        }
    }

    /// <summary>
    /// The token is checked once, before func runs. A cancellation requested later has effect only
    /// if func observes it and throws, and that exception then becomes the failed Result.
    /// </summary>
    public static async Task<Result<T>> TryCatch<T>(Func<Task<Result<T>>> func, CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            return new OperationCanceledException();
        }

        try
        {
            return await func();
        }
        catch (Exception e)
        {
            return e;
        }
    }

    /// <summary>
    /// On success the awaited value converts implicitly to a successful Result&lt;T&gt;.
    /// </summary>
    public static async Task<Result<T>> TryCatch<T>(Func<Task<T>> func)
    {
        try
        {
            return await func();
        }
        catch (Exception e)
        {
            return e;
        }
    }

    public static async Task<Result<T>> TryCatch<T>(Func<Task<T>> func, CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            return new OperationCanceledException();
        }

        try
        {
            return await func();
        }
        catch (Exception e)
        {
            return e;
        }
    }


    /// <summary>
    /// func() is called inside the async lambda, so an exception thrown synchronously by func is
    /// caught by the inner TryCatch too. The task is passed with Unit.Default to TaskEx.Pure, and
    /// the awaited outcome becomes the Result.
    /// </summary>
    public static Task<Result<Unit>> TryCatch(Func<Task> func)
    {
        return TryCatch<Unit>(async () => await TaskEx.Pure(func(), Unit.Default), CancellationToken.None);
    }

    public static Task<Result<Unit>> TryCatch(Func<Task> func, CancellationToken token)
    {
        return TryCatch<Unit>(async () => await TaskEx.Pure(func(), Unit.Default), token);
    }


    /// <summary>
    /// Synchronous counterpart: the returned value or the caught exception converts to
    /// Result&lt;T&gt;.
    /// </summary>
    public static Result<T> TryCatch<T>(Func<T> func)
    {
        try
        {
            return func();
        }
        catch (Exception e)
        {
            return e;
        }
    }

    /// <summary>
    /// Success returns Unit.Default, so an Action still yields a Result carrying a value.
    /// </summary>
    public static Result<Unit> TryCatch(Action func)
    {
        try
        {
            func();
            return Unit.Default;
        }
        catch (Exception e)
        {
            return e;
        }
    }


    /// <summary>
    /// Wraps the curried selector in a completed task, then passes it through TaskEx.Apply with
    /// task1 and then with task2, mirroring applying a curried function one argument at a time.
    /// </summary>
    public static Task<TR> Lift<T1, T2, TR>(Func<T1, T2, TR> selector, Task<T1> task1, Task<T2> task2)
    {
        var curried = Task.FromResult(Curry(selector));
        return TaskEx.Apply(TaskEx.Apply(curried, task1), task2);
    }

    public static Task<TR> Lift<T1, T2, T3, TR>(Func<T1, T2, T3, TR> selector, Task<T1> task1, Task<T2> task2, Task<T3> task3)
    {
        var curried = Task.FromResult(Curry(selector));
        return TaskEx.Apply(TaskEx.Apply(TaskEx.Apply(curried, task1), task2), task3);
    }

    /// <summary>
    /// For func = (a, b) =&gt; a - b, Curry(func)(5)(3) calls func(5, 3) and returns 2; the first
    /// argument stays captured by the inner lambda until the second arrives.
    /// </summary>
    public static Func<T1, Func<T2, TR>> Curry<T1, T2, TR>(Func<T1, T2, TR> func)
    {
        return p1 => p2 => func(p1, p2);
    }

    public static Func<T1, Func<T2, Func<T3, TR>>> Curry<T1, T2, T3, TR>(Func<T1, T2, T3, TR> func)
    {
        return p1 => p2 => p3 => func(p1, p2, p3);
    }

    public static Func<T1, Func<T2, Func<T3, Func<T4, TR>>>> Curry<T1, T2, T3, T4, TR>(Func<T1, T2, T3, T4, TR> func)
    {
        return p1 => p2 => p3 => p4 => func(p1, p2, p3, p4);
    }

    public static Func<T1, Func<T2, Func<T3, Func<T4, Func<T5, TR>>>>> Curry<T1, T2, T3, T4, T5, TR>(Func<T1, T2, T3, T4, T5, TR> func)
    {
        return p1 => p2 => p3 => p4 => p5 => func(p1, p2, p3, p4, p5);
    }

    public static Func<T1, Func<T2, Func<T3, Func<T4, Func<T5, Func<T6, TR>>>>>> Curry<T1, T2, T3, T4, T5, T6, TR>(Func<T1, T2, T3, T4, T5, T6, TR> func)
    {
        return p1 => p2 => p3 => p4 => p5 => p6 => func(p1, p2, p3, p4, p5, p6);
    }
}
