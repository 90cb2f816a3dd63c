/*
 * Represents an optional value as a struct whose default instance is None. Only the private
 * constructor, reached through the conversion from Option.Some, sets IsSome, and it rejects null.
 * Conversions from TValue, Option.None and Option.Some let callers return raw values or Prelude
 * factories where an Option is expected, with a null raw value becoming None. Match, Bind, Map,
 * Tap and Where branch on IsSome and pass the wrapped value only in the Some case.
 */
using System.Diagnostics.CodeAnalysis;

namespace FunctionalProgramming;

public readonly struct Option<TValue> : IEquatable<Option<TValue>>, IEquatable<Option.None>
{
    private readonly TValue _value;

    internal bool IsSome { get; }

    private Option(TValue value)
    {
        _value = value ?? throw new ArgumentNullException(nameof(value));
        IsSome = true;
    }

    public TR Match<TR>(Func<TValue, TR> some, [NotNull] Func<TR> none)
    {
        return IsSome ?
            some(_value) :
            none();
    }

    public void Match(Action<TValue> some, Action none)
    {
        if (IsSome)
        {
            some(_value);
        }
        else
        {
            none();
        }
    }

    /// <summary>
    /// Runs the callback whatever the state, without passing the value.
    /// </summary>
    public void MatchAll(Action all) => all();
    public Task MatchAll(Func<Task> all) => all();

    public Option<TR> Bind<TR>(Func<TValue, Option<TR>> func) =>
        Match(func, () => Prelude.None);

    /// <summary>
    /// The awaited TR converts implicitly to Option&lt;TR&gt;, so a null result becomes None rather
    /// than throwing.
    /// </summary>
    public async Task<Option<TR>> Map<TR>(Func<TValue, Task<TR>> func) =>
        IsSome ? await func(_value).ConfigureAwait(false) : Prelude.None;

    /// <summary>
    /// Unwraps the nullable result with a type pattern: null from func becomes None and any value
    /// becomes Some.
    /// </summary>
    public async Task<Option<TR>> Map<TR>(Func<TValue, Task<TR?>> func) where TR : struct =>
        IsSome ? await func(_value).ConfigureAwait(false) is TR res ? Prelude.Some(res) : Prelude.None : Prelude.None;

    public Option<TValue> Tap(Action<TValue> func)
    {
        if (IsSome)
        {
            func(_value);
        }
        return this;
    }

    public void Ignore() { }

    public async Task<Option<TValue>> Tap(Func<TValue, Task> func)
    {
        if (IsSome)
        {
            await func(_value).ConfigureAwait(false);
        }
        return this;
    }

    public Option<TValue> Where(Func<TValue, bool> predicate) =>
        IsSome ?
            predicate(_value) ?
                this
                : Prelude.None
            : Prelude.None;

    public Option<TValue> ThrowIfNone<TException>(TException exception) where TException : Exception
    {
        if (!IsSome)
        {
            throw exception;
        }
        return this;
    }

    public Option<TValue> ThrowIfNone<TException>() where TException : Exception, new()
    {
        if (!IsSome)
        {
            throw new TException();
        }
        return this;
    }

    /// <summary>
    /// Two Nones are equal whatever _value holds; two Somes compare their values with the default
    /// equality comparer.
    /// </summary>
    public bool Equals(Option<TValue> other) =>
        IsSome == other.IsSome &&
        (!IsSome ||
            EqualityComparer<TValue>.Default.Equals(_value, other._value));

    public bool Equals(Option.None _) =>
        !IsSome;

    public override bool Equals(object? obj) =>
        obj is Option.None ? !IsSome :
        obj is Option<TValue> other ? IsSome == other.IsSome && (!IsSome || EqualityComparer<TValue>.Default.Equals(_value, other._value)) :
        false;

    /// <summary>
    /// A None only arises as default, so its _value is default(TValue) and every None yields the
    /// same hash, consistent with Equals.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(_value, IsSome);

    public override string ToString() =>
        IsSome ? $"Some({_value})" : "None";

    /// <summary>
    /// A null value maps to None here instead of reaching the constructor's null check.
    /// </summary>
    public static implicit operator Option<TValue>(TValue value) => value is null ? Prelude.None : Prelude.Some(value);
    public static implicit operator Option<TValue>(Option.None _) => default;
    public static implicit operator Option<TValue>(Option.Some<TValue> some) => new Option<TValue>(some.Value);

    public static bool operator ==(Option<TValue> @this, Option<TValue> other) => @this.Equals(other);
    public static bool operator !=(Option<TValue> @this, Option<TValue> other) => !(@this == other);
}
