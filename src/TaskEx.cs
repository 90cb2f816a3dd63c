namespace FunctionalProgramming;

/// <summary>
/// Provides extensions methods for <see cref="Task{TResult}"/>.
/// </summary>
public static class TaskEx
{
    /// <summary>
    /// Awaits a task and then returns the given value.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    /// <param name="task">The task to await.</param>
    /// <param name="input">The value to return once the task has completed.</param>
    /// <returns>A task producing the given value.</returns>
    public static async Task<T> Pure<T>(this Task task, T input)
    {
        // The value is fixed when the call is made, not computed after the task finishes; a fault
        // in the task is thrown instead of returning input.
        await task.ConfigureAwait(false);
        return input;
    }

    /// <summary>
    /// Applies a function to the result of a task.
    /// </summary>
    /// <typeparam name="T">Input type of task.</typeparam>
    /// <typeparam name="TR">Result type of task.</typeparam>
    /// <param name="f">The task that returns the function.</param>
    /// <param name="arg">The task that returns the argument.</param>
    /// <returns>The task with a the function applied.</returns>
    public static async Task<TR> Apply<T, TR>(this Task<Func<T, TR>> f, Task<T> arg)
    {
        // The two tasks are awaited one after the other, but both may already be running, so arg's
        // work overlaps with f. If f faults, arg is never awaited.
        var func = await f.ConfigureAwait(false);
        var value = await arg.ConfigureAwait(false);
        return func(value);
    }


    /// <summary>
    /// Applies a function to the result of a task.
    /// </summary>
    /// <typeparam name="T">Input type of task.</typeparam>
    /// <typeparam name="TR">Result type of task.</typeparam>
    /// <param name="f">The task that returns the function.</param>
    /// <param name="arg">The argument to pass to the function.</param>
    /// <returns>The task with a the function applied.</returns>
    public static async Task<TR> Apply<T, TR>(this Task<Func<T, TR>> f, T arg)
        => (await f.ConfigureAwait(false))(arg);

    /// <summary>
    /// Utilizes an <see cref="IAsyncDisposable"/> instance within a function, disposing it after use.
    /// </summary>
    /// <param name="task">The task returning an <see cref="IAsyncDisposable"/>.</param>
    /// <param name="func">The function to execute with the <see cref="IAsyncDisposable"/>.</param>
    /// <typeparam name="T">The type of the object that implements <see cref="IAsyncDisposable"/>.</typeparam>
    /// <typeparam name="TR">The return type of the function.</typeparam>
    /// <remarks>
    /// The function is executed within a try/finally block, ensuring the <see cref="IAsyncDisposable"/> object is disposed of.
    /// </remarks>
    public static async Task<TR> UsingAsync<T, TR>(this Task<T> task, Func<T, Task<TR>> func)
        where T : IAsyncDisposable
    {
        // If awaiting the task throws, there is no instance yet, so nothing is disposed.
        var disposable = await task.ConfigureAwait(false);
        try
        {
            return await func(disposable);
        }
        finally
        {
            // The null check allows a task that completes with null; func still receives that null
            // before this check is reached.
            if (disposable is not null)
                await disposable.DisposeAsync();
        }
    }
    
    /// <summary>
    /// Utilizes an <see cref="IDisposable"/> instance within a function, disposing it after use.
    /// </summary>
    /// <param name="task">The task returning an <see cref="IDisposable"/>.</param>
    /// <param name="func">The function to execute with the <see cref="IDisposable"/>.</param>
    /// <typeparam name="T">The type of the object that implements <see cref="IDisposable"/>.</typeparam>
    /// <typeparam name="TR">The return type of the function.</typeparam>
    /// <returns>The task producing the result of the function.</returns>
    public static async Task<TR> Using<T, TR>(this Task<T> task, Func<T, Task<TR>> func)
        where T : IDisposable
    {
        // Synchronous disposal runs after func's task finishes, including when it faults, because
        // the using declaration covers the await below.
        using var disposable = await task.ConfigureAwait(false);
        return await func(disposable);
    }

    /// <summary>
    /// Utilizes an <see cref="IAsyncDisposable"/> instance within a function, disposing it after use.
    /// </summary>
    /// <param name="task">The task returning an <see cref="IAsyncDisposable"/>.</param>
    /// <param name="func">The function to execute with the <see cref="IAsyncDisposable"/>.</param>
    /// <typeparam name="T">The type of the object that implements <see cref="IAsyncDisposable"/>.</typeparam>
    /// <remarks>
    /// The function is executed within a try/finally block, ensuring the <see cref="IAsyncDisposable"/> object is disposed of.
    /// </remarks>
    public static async Task UsingAsync<T>(this Task<T> task, Func<T, Task> func)
        where T : IAsyncDisposable
    {
        // Same ownership rule as the returning overload: this method disposes the instance, so
        // func must not keep it after its task completes.
        var disposable = await task.ConfigureAwait(false);
        try
        {
            await func(disposable);
        }
        finally
        {
            // DisposeAsync is awaited without ConfigureAwait(false), so it resumes on the captured
            // context.
            if (disposable is not null)
                await disposable.DisposeAsync();
        }
    }

    /// <summary>
    /// Utilizes an <see cref="IDisposable"/> instance within a function, disposing it after use.
    /// </summary>
    /// <param name="task">The task returning an <see cref="IDisposable"/>.</param>
    /// <param name="func">The function to execute with the <see cref="IDisposable"/>.</param>
    /// <typeparam name="T">The type of the object that implements <see cref="IDisposable"/>.</typeparam>
    /// <remarks>
    /// The function is executed within a using block, ensuring the <see cref="IDisposable"/> object is disposed of.
    /// </remarks>
    public static async Task Using<T>(this Task<T> task, Func<T, Task> func)
        where T : IDisposable
    {
        // Disposal is only guaranteed once the await below returns or throws; a func that starts
        // work it does not await may outlive the instance.
        using var disposable = await task.ConfigureAwait(false);
        await func(disposable);
    }

    /// <summary>
    /// Projects the result of a task into another task.
    /// </summary>
    /// <typeparam name="T">
    /// Input type of task.
    /// </typeparam>
    /// <typeparam name="TR">
    /// Result type of task.
    /// </typeparam>
    /// <param name="task">
    /// The task being mapped into a new result.
    /// </param>
    /// <param name="cont">
    /// The function to invoke with the resulting value of the task.
    /// </param>
    /// <returns>
    /// The task continuing.
    /// </returns>
    /// <remarks>
    /// The function accepts the resulting value of the task and maps it into a new value to be returned.
    /// </remarks>
    public static async Task<TR> SelectMany<T, TR>(this Task<T> task, Func<T, Task<TR>> cont)
        => await cont(await task.ConfigureAwait(false)).ConfigureAwait(false);

    /// <summary>
    /// Continues when a task has completed.
    /// </summary>
    /// <param name="task">The task to continue.</param>
    /// <param name="cont">The function to invoke once the task has completed.</param>
    /// <returns>The task continuing.</returns>
    public static async Task SelectMany(this Task task, Func<Task> cont)
    {
        // Exceptions from task propagate, and cont is not invoked if task faults or is cancelled.
        await task.ConfigureAwait(false);
        await cont().ConfigureAwait(false);
    }

    /// <summary>
    /// Continues when a task has completed.
    /// </summary>
    /// <param name="task">The task to continue.</param>
    /// <param name="cont">The function to invoke with the resulting value of the task.</param>
    /// <returns>The task continuing.</returns>
    public static async Task SelectMany<T>(this Task<T> task, Func<T, Task> cont)
        => await cont(await task.ConfigureAwait(false)).ConfigureAwait(false);

    /// <summary>
    /// Binds the result of a task to another task and projects both values into a new value.
    /// </summary>
    /// <typeparam name="T1">Result type of the first task.</typeparam>
    /// <typeparam name="T2">Result type of the bound task.</typeparam>
    /// <typeparam name="TR">Result type of the projection.</typeparam>
    /// <param name="task">The first task.</param>
    /// <param name="bind">The function producing the second task from the first value.</param>
    /// <param name="project">The function combining both values.</param>
    /// <returns>The task producing the projected value.</returns>
    public static async Task<TR> SelectMany<T1, T2, TR>(this Task<T1> task, Func<T1, Task<T2>> bind, Func<T1, T2, TR> project)
    {
        // Query syntax with two from clauses binds to this overload; for example, from a in A from
        // b in B(a) select a + b awaits A, then B(a), then projects. These awaits capture the
        // context.
        var value1 = await task;
        // bind receives value1, so the second task cannot start before the first completes; the
        // steps always run in sequence.
        var value2 = await bind(value1);
        return project(value1, value2);
    }

    /// <summary>
    /// Projects the resulting value of the task into a new value.
    /// </summary>
    /// <typeparam name="T">
    /// Input type of task.
    /// </typeparam>
    /// <typeparam name="TR">
    /// Result type of task.
    /// </typeparam>
    /// <param name="task">
    /// The task being projected into a new value.
    /// </param>
    /// <param name="map">
    /// A projector function accepting the resulting value of the task and projects it into a new value to be returned.
    /// </param>
    /// <returns>
    /// The task executing the project function.
    /// </returns>
    public static async Task<TR> Select<T, TR>(this Task<T> task, Func<T, TR> map)
        => map(await task.ConfigureAwait(false));

    /// <summary>
    /// Continues with a function to execute once this task has completed.
    /// </summary>
    /// <typeparam name="T">
    /// Input type of task.
    /// </typeparam>
    /// <typeparam name="TR">
    /// Result type of task.
    /// </typeparam>
    /// <param name="task">
    /// The task to continue.
    /// </param>
    /// <param name="cont">
    /// The function to invoke once the task has completed.
    /// </param>
    /// <returns>
    /// The task continuing.
    /// </returns>
    /// <remarks>
    /// The function accepts the resulting value of the task and maps it into a new value to be returned.
    /// </remarks>
    public static async Task<TR> Then<T, TR>(this Task<T> task, Func<T, Task<TR>> cont)
        => await cont(await task.ConfigureAwait(false)).ConfigureAwait(false);


    /// <summary>
    /// Continues with a function to execute once this task has completed.
    /// </summary>
    /// <param name="task">
    /// The task to continue.
    /// </param>
    /// <param name="cont">
    /// The function to invoke once the task has completed.
    /// </param>
    /// <returns>
    /// The task continuing.
    /// </returns>
    public static async Task Then(this Task task, Func<Task> cont)
    {
        // cont is invoked only after task succeeds; it is never started concurrently with task.
        await task.ConfigureAwait(false);
        await cont().ConfigureAwait(false);
    }

    /// <summary>
    /// Continues with an action to propagate when this task has completed.
    /// </summary>
    /// <param name="task">
    /// The task to continue.
    /// </param>
    /// <param name="cont">
    /// The action to invoke once this task is completed.
    /// </param>
    /// <returns>
    /// The task continuing.
    /// </returns>
    public static async Task Then(this Task task, Action cont)
    {
        // Exceptions thrown by cont surface through the returned task, not at the call site.
        await task.ConfigureAwait(false);
        cont();
    }

    /// <summary>
    /// Continues with an action to propagate when this task has completed.
    /// </summary>
    /// <typeparam name="T">
    /// Input type of task.
    /// </typeparam>
    /// <param name="task">
    /// The task to continue.
    /// </param>
    /// <param name="cont">
    /// The action to invoke once this task has completed, accepting the resulting value of the task.
    /// </param>
    /// <returns>
    /// The task returning the same result.
    /// </returns>
    public static async Task<T> Then<T>(this Task<T> task, Action<T> cont)
    {
        // The original value is returned unchanged, so cont is used only for its side effect.
        var value = await task.ConfigureAwait(false);
        cont(value);
        return value;
    }

    /// <summary>
    /// Continues with a function to execute once this task has completed.
    /// </summary>
    /// <typeparam name="T">
    /// Input type of task.
    /// </typeparam>
    /// <param name="task">
    /// The task to continue.
    /// </param>
    /// <param name="cont">
    /// The function to invoke once the task has completed.
    /// </param>
    /// <returns>
    /// The task continuing.
    /// </returns>
    public static async Task Then<T>(this Task<T> task, Func<T, Task> cont)
        => await cont(await task.ConfigureAwait(false)).ConfigureAwait(false);

    /// <summary>
    /// Continues with a function to execute once this task has completed.
    /// </summary>
    /// <typeparam name="T">
    /// The input type of task.
    /// </typeparam>
    /// <typeparam name="TR">
    /// Result type of task.
    /// </typeparam>
    /// <param name="task">
    /// The task to continue.
    /// </param>
    /// <param name="cont">
    /// A function accepting the resulting value of the task and maps it into a new value to be returned.
    /// </param>
    /// <returns>
    /// The task continuing.
    /// </returns>
    /// <remarks>
    /// The continuation function is only invoked if the original task completes successfully. 
    /// If the original task fails or has any exceptions, the returned task will reflect those 
    /// exceptions, and the continuation function will not be executed.
    /// </remarks>
    public static async Task<TR> Then<T, TR>(this Task<T> task, Func<T, TR> cont)
        => cont(await task.ConfigureAwait(false));

    /// <summary>
    /// Continues with a function to execute once this task has completed.
    /// </summary>
    /// <typeparam name="T">
    /// Input type of task.
    /// </typeparam>
    /// <param name="task">
    /// The task to continue.
    /// </param>
    /// <param name="cont">
    /// The function to invoke once the task has completed.
    /// </param>
    /// <remarks>
    /// The function is invoked once the task has completed and its resulting value is returned.
    /// </remarks>
    /// <returns>
    /// The task continuing.
    /// </returns>
    public static async Task<T> Then<T>(this Task task, Func<Task<T>> cont)
    {
        // This await omits ConfigureAwait(false), so the continuation of cont resumes on the
        // captured context.
        await task.ConfigureAwait(false);
        return await cont();
    }

    /// <summary>
    /// Continues with a function to invoke once this task has completed.
    /// </summary>
    /// <param name="task">
    /// The task to continue.
    /// </param>
    /// <param name="cont">
    /// The function to invoke once this task has completed.
    /// </param>
    /// <typeparam name="T">
    /// The result type of the function.
    /// </typeparam>
    /// <returns>
    /// The task continuing.
    /// </returns>
    public static async Task<T> Then<T>(this Task task, Func<T> cont)
    {
        // cont runs after the await, typically on a thread-pool thread, because the first await
        // uses ConfigureAwait(false).
        await task.ConfigureAwait(false);
        return cont();
    }
    
    
    /// <summary>
    /// Executes a synchronous side-effect function with the result of a task, without altering the value.
    /// </summary>
    /// <param name="task">The task producing a value to observe.</param>
    /// <param name="action">A function to execute with the task’s value; its return value is ignored.</param>
    /// <typeparam name="T">The type of the task's result value.</typeparam>
    /// <returns>
    /// A task that produces the same value as the original task after the side-effect function completes.
    /// </returns>
    /// <remarks>
    /// Use this when you need to observe or log the task result without changing it.
    /// The continuation is only invoked if the task completes successfully.
    /// </remarks>
    public static async Task<T> Peek<T>(this Task<T> task, Action<T> action)
    {
        // If action throws, the value is lost and the returned task faults.
        var t = await task.ConfigureAwait(false);
        action(t);
        return t;
    }

    /// <summary>
    /// Executes an asynchronous side-effect function with the result of a task, without altering the value.
    /// </summary>
    /// <param name="task">The task producing a value to observe.</param>
    /// <param name="action">An async function to execute with the task’s value; its return is ignored.</param>
    /// <typeparam name="T">The type of the task's result value.</typeparam>
    /// <returns>
    /// A task that produces the same value as the original task after the async side-effect function completes.
    /// </returns>
    /// <remarks>
    /// Use this for asynchronous logging, metrics collection, or other non-blocking side effects.
    /// The continuation is only invoked if the task completes successfully.
    /// </remarks>
    public static async Task<T> Peek<T>(this Task<T> task, Func<T, Task> action)
    {
        // action's task is awaited before the value is returned, so side effects finish before the
        // next step in the chain starts.
        var t = await task.ConfigureAwait(false);
        await action(t);
        return t;
    }

    /// <summary>
    /// Converts a value to a task containing the value.
    /// </summary>
    /// <param name="value">The value to wrap in a task.</param>
    /// <typeparam name="T">The type of the value.</typeparam>
    public static Task<T> Return<T>(this T value) => Task.FromResult(value);

    /// <summary>
    /// Wraps a value in a completed task.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    /// <param name="value">The value to wrap in a task.</param>
    /// <returns>A task that has already completed with the specified value.</returns>
    /// <remarks>
    /// This method is useful when you have a synchronous value but need to
    /// provide an asynchronous result, such as when implementing interfaces
    /// that require Task&lt;T&gt; return types.
    /// </remarks>
    public static Task<T> AsTask<T>(this T value) => Task.FromResult(value);

    /// <summary>
    /// Discards the result of an asynchronous operation, producing a non-generic <see cref="Task"/>.
    /// Useful when you only need to await completion and ignore the value.
    /// </summary>
    /// <typeparam name="T">The type of the underlying task result.</typeparam>
    /// <param name="task">The asynchronous operation to ignore.</param>
    /// <returns>
    /// A task that completes when the original task completes, discarding its value.
    /// </returns>
    /// <remarks>
    /// This method awaits the specified task and produces a new task that represents its completion
    /// but does not preserve its value. Exceptions from the original task are still propagated.
    /// </remarks>
    public static async Task Ignore<T>(this Task<T> task)
    {
        // The await captures the context, unlike ResultExtensions.Ignore, which uses
        // ConfigureAwait(false).
        await task;
    }
}
