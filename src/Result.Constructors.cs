/*
 * Declares two result carriers: Ok wraps a success value of any type without checking it, and
 * Failure wraps the Exception that describes what went wrong.
 */
namespace FunctionalProgramming;

using System;
using static Prelude;

public static class Result
{
    // Constructors
    //==============================================================================

    public struct Ok<L>
    {
        internal Ok(L value) =>
            Value = value;

        internal L Value { get; }
    }

    public struct Failure
    {
        internal Failure(Exception error) => Error = error;

        internal Exception Error { get; }
    }
}
