/*
 * Extension methods for working with value tuples. Apply spreads a tuple of two to seven elements
 * into the matching arguments of a function and returns its result. Append builds a tuple one
 * element wider with the new value last. It does this either directly or, for tasks, by combining
 * a task of a tuple with a task of the next value. The task forms chain from a pair up to eight
 * elements, so several awaited results can be gathered one Append at a time before a single Apply
 * uses them.
 */
namespace FunctionalProgramming;

using System;
using System.Threading.Tasks;

public static class TupleExtensions
{
    /// <summary>
    /// The switch has one var pattern that matches any tuple, so it serves only to deconstruct. For
    /// example, (2, 3).Apply((a, b) =&gt; a + b) returns 5.
    /// </summary>
    public static R Apply<A, B, R>(this (A Item1, B Item2) tuple, Func<A, B, R> func) =>
        tuple switch
        {
            var (a, b) => func(a, b)
        };

    public static R Apply<A, B, C, R>(this (A Item1, B Item2, C Item3) tuple, Func<A, B, C, R> func) =>
        tuple switch
        {
            var (a, b, c) => func(a, b, c)
        };

    public static R Apply<A, B, C, D, R>(this (A Item1, B Item2, C Item3, D Item4) tuple, Func<A, B, C, D, R> func) =>
        tuple switch
        {
            var (a, b, c, d) => func(a, b, c, d)
        };

    public static R Apply<A, B, C, D, E, R>(this (A Item1, B Item2, C Item3, D Item4, E Item5) tuple, Func<A, B, C, D, E, R> func) =>
        tuple switch
        {
            var (a, b, c, d, e) => func(a, b, c, d, e)
        };

    public static R Apply<A, B, C, D, E, F, R>(this (A Item1, B Item2, C Item3, D Item4, E Item5, F Item6) tuple, Func<A, B, C, D, E, F, R> func) =>
        tuple switch
        {
            var (a, b, c, d, e, f) => func(a, b, c, d, e, f)
        };

    public static R Apply<A, B, C, D, E, F, G, R>(this (A Item1, B Item2, C Item3, D Item4, E Item5, F Item6, G Item7) tuple, Func<A, B, C, D, E, F, G, R> func) =>
        tuple switch
        {
            var (a, b, c, d, e, f, g) => func(a, b, c, d, e, f, g)
        };

    /// <summary>
    /// The original items are copied into a new tuple in order, with value in the last slot. For
    /// example, (1, "x").Append(true) gives (1, "x", true).
    /// </summary>
    public static (A, B, C) Append<A, B, C>(this (A Item1, B Item2) tuple, C value) =>
        (tuple.Item1, tuple.Item2, value);

    public static (A, B, C, D) Append<A, B, C, D>(this (A Item1, B Item2, C Item3) tuple, D value) =>
        (tuple.Item1, tuple.Item2, tuple.Item3, value);

    public static (A, B, C, D, E) Append<A, B, C, D, E>(this (A Item1, B Item2, C Item3, D Item4) tuple, E value) =>
        (tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, value);

    public static (A, B, C, D, E, F) Append<A, B, C, D, E, F>(this (A Item1, B Item2, C Item3, D Item4, E Item5) tuple, F value) =>
        (tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, tuple.Item5, value);

    public static (A, B, C, D, E, F, G) Append<A, B, C, D, E, F, G>(this (A Item1, B Item2, C Item3, D Item4, E Item5, F Item6) tuple, G value) =>
        (tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, tuple.Item5, tuple.Item6, value);

    /// <summary>
    /// The language stores an eight-element result as a seven-item tuple whose Rest holds the
    /// eighth value, yet it is still read through Item8.
    /// </summary>
    public static (A, B, C, D, E, F, G, H) Append<A, B, C, D, E, F, G, H>(this (A Item1, B Item2, C Item3, D Item4, E Item5, F Item6, G Item7) tuple, H value) =>
        (tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, tuple.Item5, tuple.Item6, tuple.Item7, value);

    /// <summary>
    /// Starts the task chain. Task.FromResult wraps a curried pairing function in an already
    /// completed task. TaskEx.Apply then applies that function first to tupleTask and then to
    /// valueTask, which yields a task of the pair.
    /// </summary>
    public static Task<(T1, T2)> Append<T1, T2>(this Task<T1> tupleTask, Task<T2> valueTask) =>
        TaskEx.Apply(
            TaskEx.Apply(Task.FromResult(Prelude.Curry<T1, T2, (T1, T2)>((a, b) => (a, b))), tupleTask),
            valueTask);

    /// <summary>
    /// Uses the same two-step application as the pair form. Here the curried function takes the
    /// existing tuple and the new value, and copies the tuple's items ahead of the new one.
    /// </summary>
    public static Task<(T1, T2, T3)> Append<T1, T2, T3>(this Task<(T1, T2)> tupleTask, Task<T3> valueTask) =>
        TaskEx.Apply(
            TaskEx.Apply(Task.FromResult(Prelude.Curry<(T1, T2), T3, (T1, T2, T3)>((a, b) => (a.Item1, a.Item2, b))), tupleTask),
            valueTask);

    public static Task<(T1, T2, T3, T4)> Append<T1, T2, T3, T4>(this Task<(T1, T2, T3)> tupleTask, Task<T4> valueTask) =>
        TaskEx.Apply(
            TaskEx.Apply(Task.FromResult(Prelude.Curry<(T1, T2, T3), T4, (T1, T2, T3, T4)>((a, b) => (a.Item1, a.Item2, a.Item3, b))), tupleTask),
            valueTask);

    public static Task<(T1, T2, T3, T4, T5)> Append<T1, T2, T3, T4, T5>(this Task<(T1, T2, T3, T4)> tupleTask, Task<T5> valueTask) =>
        TaskEx.Apply(
            TaskEx.Apply(Task.FromResult(Prelude.Curry<(T1, T2, T3, T4), T5, (T1, T2, T3, T4, T5)>((a, b) => (a.Item1, a.Item2, a.Item3, a.Item4, b))), tupleTask),
            valueTask);

    public static Task<(T1, T2, T3, T4, T5, T6)> Append<T1, T2, T3, T4, T5, T6>(this Task<(T1, T2, T3, T4, T5)> tupleTask, Task<T6> valueTask) =>
        TaskEx.Apply(
            TaskEx.Apply(Task.FromResult(Prelude.Curry<(T1, T2, T3, T4, T5), T6, (T1, T2, T3, T4, T5, T6)>((a, b) => (a.Item1, a.Item2, a.Item3, a.Item4, a.Item5, b))), tupleTask),
            valueTask);

    public static Task<(T1, T2, T3, T4, T5, T6, T7)> Append<T1, T2, T3, T4, T5, T6, T7>(this Task<(T1, T2, T3, T4, T5, T6)> tupleTask, Task<T7> valueTask) =>
        TaskEx.Apply(
            TaskEx.Apply(Task.FromResult(Prelude.Curry<(T1, T2, T3, T4, T5, T6), T7, (T1, T2, T3, T4, T5, T6, T7)>((a, b) => (a.Item1, a.Item2, a.Item3, a.Item4, a.Item5, a.Item6, b))), tupleTask),
            valueTask);

    /// <summary>
    /// Ends the task chain at eight elements, because this class has no overload that takes a task
    /// of an eight-element tuple.
    /// </summary>
    public static Task<(T1, T2, T3, T4, T5, T6, T7, T8)> Append<T1, T2, T3, T4, T5, T6, T7, T8>(this Task<(T1, T2, T3, T4, T5, T6, T7)> tupleTask, Task<T8> valueTask) =>
        TaskEx.Apply(
            TaskEx.Apply(Task.FromResult(Prelude.Curry<(T1, T2, T3, T4, T5, T6, T7), T8, (T1, T2, T3, T4, T5, T6, T7, T8)>((a, b) => (a.Item1, a.Item2, a.Item3, a.Item4, a.Item5, a.Item6, a.Item7, b))), tupleTask),
            valueTask);
}
