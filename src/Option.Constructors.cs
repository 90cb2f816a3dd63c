/*
 * Defines the two shapes an optional value takes: None, a value-free marker whose instances all
 * compare equal, and Some, which wraps a value and refuses null when constructed.
 */
using System;
using System.Diagnostics.CodeAnalysis;


public static class Option
{
    public readonly struct None : IEquatable<None>
    {
        internal static readonly None Default = new None();

        public override bool Equals([NotNullWhen(true)] object? obj) => obj is None;

        public bool Equals(None other) => true;

        public override int GetHashCode() => 0;
        public static bool operator ==(None a, None b) => true;
        public static bool operator !=(None a, None b) => false;
    }

    public readonly struct Some<T>
    {
        /// <summary>
        /// Passing null throws ArgumentNullException instead of storing it.
        /// </summary>
        internal Some(T value) =>
                   Value = value is not null ? value : throw new ArgumentNullException(nameof(value));

        internal T Value { get; }
    }
}
