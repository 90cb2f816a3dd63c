/*
 * Holds either a value or an exception, and chains work that runs only on the success path,
 * passing an existing error straight through. Success and failure are told apart only by whether
 * Error is null. The implicit conversions from a value, an exception, or the Result.Ok and
 * Result.Failure wrappers let members return either branch directly, as Map and Bind do with
 * Error! and func(Value!).
 */
using System.Runtime.CompilerServices;

namespace FunctionalProgramming
{
    public readonly struct Result<TValue>
    {
        internal Exception? Error { get; }
        internal TValue? Value { get; }

        /// <summary>
        /// State comes only from Error, so default(Result&lt;TValue&gt;) and a result built from a
        /// null exception both report IsOk, with Value left at its default.
        /// </summary>
        public bool IsFailed => Error is not null;
        public bool IsOk => !IsFailed;

        public Result(TValue ok)
        {
            Value = ok;
        }

        public Result(Exception error)
        {
            Error = error;
        }

        public static Result<TValue> Ok(TValue value)
            => new Result<TValue>(value);

        /// <summary>
        /// Invokes func at once and converts its return value through the implicit operator. An
        /// exception thrown by func is not captured and reaches the caller.
        /// </summary>
        public static Result<TValue> Ok(Func<TValue> func)
            => func();

        public static Result<TValue> Failure(Exception ex)
            => new Result<TValue>(ex);

        public void Match(Action<TValue> ok, Action<Exception> failure)
        {
            if (IsOk)
                ok(Value!);
            else
                failure(Error!);
        }

        public TR Match<TR>(Func<TValue, TR> ok, Func<Exception, TR> failure)
            => IsFailed ? failure(Error!) : ok(Value!);

        public void MatchError(Action<Exception> failure)
        {
            if (IsFailed)
                failure(Error!);
        }
        public Task MatchError(Func<Exception, Task> failure)
            => IsFailed ? failure(Error!) : Task.CompletedTask;

        /// <summary>
        /// func runs only on success and is not guarded, so an exception it throws escapes instead
        /// of becoming a failed result.
        /// </summary>
        public Result<TResult> Map<TResult>(Func<TValue, TResult> func)
            => IsFailed ? Error! : func(Value!);

        public Result<TResult> Bind<TResult>(Func<TValue, Result<TResult>> func)
            => IsFailed ? Error! : func(Value!);

        public async Task<Result<TResult>> Bind<TResult>(Func<TValue, Task<Result<TResult>>> func,
            CancellationToken token = new CancellationToken())
        {
            // Cancellation is checked once, before the state check. A cancelled token therefore
            // yields an OperationCanceledException result even when this result already held a
            // different error, and the token is never passed to func.
            if (token.IsCancellationRequested)
                return new OperationCanceledException();
            return IsFailed ? Error! : await func(Value!).ConfigureAwait(false) ;
        }

        /// <summary>
        /// When both results have failed, this result's error is returned and other's is dropped.
        /// </summary>
        public Result<TR> Map<T2, TR>(Result<T2> other, Func<TValue, T2, TR> func)
            => IsFailed ? Error! : other.IsFailed ? other.Error! : func(Value!, other.Value!);

        /// <summary>
        /// action runs in either state, and the unchanged result is returned so the chain can
        /// continue.
        /// </summary>
        public Result<TValue> Finally(Action action)
        {
            action();
            return this;
        }
        
        public async Task<Result<TValue>> Finally(Func<Task> action)
        {
            await action();
            return this;
        }
        
        public Result<TValue> Tap(Action<TValue> func)
        {
            if (IsOk)
                func(Value!);
            return this;
        }
        
        public async Task<Result<TValue>> Tap(Func<TValue, Task> func)
        {
            if (IsOk)
                await func(Value!);
            return this;
        }

        public async Task<Result<TValue>> OnFailure(Func<Exception, Task> failure,
            CancellationToken token = default)
        {
            if (token.IsCancellationRequested)
                return new OperationCanceledException();
            if (IsFailed)
                await failure(Error!).ConfigureAwait(false);
            return this;
        }

        public Result<TValue> OnFailure(Action<Exception> failure)
        {
            if (IsFailed)
                failure(Error!);
            return this;
        }
        public override string ToString() =>
            IsFailed ? $"Failure({Error})" : $"Ok({Value})";
        
        public static implicit operator Result<TValue>(TValue ok)
            => new Result<TValue>(ok);

        public static implicit operator Result<TValue>(Exception ex)
            => new Result<TValue>(ex);

        public static implicit operator Result<TValue>(Result.Ok<TValue> ok)
            => new Result<TValue>(ok.Value);

        public static implicit operator Result<TValue>(Result.Failure error)
            => new Result<TValue>(error.Error);
    }
}
