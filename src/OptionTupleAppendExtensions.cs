/*
 * Joins optional values into flat value tuples, one element per call, when the options are still
 * wrapped in tasks. Each public overload wraps a curried call to the matching private overload
 * with TaskEx.Return. It then feeds that call optTask and newOptTask through two nested
 * TaskEx.Apply calls. The private overloads do the joining on plain options and build a tuple only
 * when both sides carry a value. Chained Append calls grow the tuple from two to eight elements.
 */
namespace FunctionalProgramming
{
    public static class OptionTupleAppendExtensions
    {
        /// <summary>
        /// Curry turns the two-argument lambda into a function of the first option that returns a
        /// function of the second. The inner Apply supplies optTask's option and the outer Apply
        /// supplies newOptTask's, matching the order of o and n.
        /// </summary>
        public static Task<Option<ValueTuple<T1, TNew>>> Append<T1, TNew>(this Task<Option<T1>> optTask,
            Task<Option<TNew>> newOptTask) =>
            TaskEx.Apply(
                TaskEx.Apply(
                    TaskEx.Return(Prelude.Curry<Option<T1>, Option<TNew>, Option<ValueTuple<T1, TNew>>>(
                        (o, n) => Append<T1, TNew>(o, n))),
                    optTask),
                newOptTask);

        /// <summary>
        /// Works like the single-value overload, but the pair held by the first task is flattened,
        /// so the new value becomes Item3 instead of a nested pair.
        /// </summary>
        public static Task<Option<ValueTuple<T1, T2, TNew>>> Append<T1, T2, TNew>(
            this Task<Option<ValueTuple<T1, T2>>> optTask,
            Task<Option<TNew>> newOptTask) =>
            TaskEx.Apply(
                TaskEx.Apply(
                    TaskEx.Return(Prelude.Curry<Option<ValueTuple<T1, T2>>, Option<TNew>, Option<ValueTuple<T1, T2, TNew>>>(
                        (o, n) => Append<T1, T2, TNew>(o, n))),
                    optTask),
                newOptTask);

        public static Task<Option<ValueTuple<T1, T2, T3, TNew>>> Append<T1, T2, T3, TNew>(
            this Task<Option<ValueTuple<T1, T2, T3>>> optTask,
            Task<Option<TNew>> newOptTask) =>
            TaskEx.Apply(
                TaskEx.Apply(
                    TaskEx.Return(Prelude.Curry<Option<ValueTuple<T1, T2, T3>>, Option<TNew>, Option<ValueTuple<T1, T2, T3, TNew>>>(
                        (o, n) => Append<T1, T2, T3, TNew>(o, n))),
                    optTask),
                newOptTask);

        public static Task<Option<ValueTuple<T1, T2, T3, T4, TNew>>> Append<T1, T2, T3, T4, TNew>(
            this Task<Option<ValueTuple<T1, T2, T3, T4>>> optTask,
            Task<Option<TNew>> newOptTask) =>
            TaskEx.Apply(
                TaskEx.Apply(
                    TaskEx.Return(Prelude.Curry<Option<ValueTuple<T1, T2, T3, T4>>, Option<TNew>, Option<ValueTuple<T1, T2, T3, T4, TNew>>>(
                        (o, n) => Append<T1, T2, T3, T4, TNew>(o, n))),
                    optTask),
                newOptTask);

        public static Task<Option<ValueTuple<T1, T2, T3, T4, T5, TNew>>> Append<T1, T2, T3, T4, T5, TNew>(
            this Task<Option<ValueTuple<T1, T2, T3, T4, T5>>> optTask,
            Task<Option<TNew>> newOptTask) =>
            TaskEx.Apply(
                TaskEx.Apply(
                    TaskEx.Return(Prelude.Curry<Option<ValueTuple<T1, T2, T3, T4, T5>>, Option<TNew>, Option<ValueTuple<T1, T2, T3, T4, T5, TNew>>>(
                        (o, n) => Append<T1, T2, T3, T4, T5, TNew>(o, n))),
                    optTask),
                newOptTask);

        public static Task<Option<ValueTuple<T1, T2, T3, T4, T5, T6, TNew>>> Append<T1, T2, T3, T4, T5, T6, TNew>(
            this Task<Option<ValueTuple<T1, T2, T3, T4, T5, T6>>> optTask,
            Task<Option<TNew>> newOptTask) =>
            TaskEx.Apply(
                TaskEx.Apply(
                    TaskEx.Return(Prelude.Curry<Option<ValueTuple<T1, T2, T3, T4, T5, T6>>, Option<TNew>, Option<ValueTuple<T1, T2, T3, T4, T5, T6, TNew>>>(
                        (o, n) => Append<T1, T2, T3, T4, T5, T6, TNew>(o, n))),
                    optTask),
                newOptTask);

        /// <summary>
        /// Seven elements fill a flat ValueTuple, and its eighth slot is the TRest member, so the
        /// new value comes back wrapped in a one-element ValueTuple&lt;TNew&gt;. No overload in
        /// this class accepts this eight-element shape.
        /// </summary>
        public static Task<Option<ValueTuple<T1, T2, T3, T4, T5, T6, T7, ValueTuple<TNew>>>> Append<T1, T2, T3,
            T4, T5, T6, T7, TNew>(
            this Task<Option<ValueTuple<T1, T2, T3, T4, T5, T6, T7>>> optTask,
            Task<Option<TNew>> newOptTask) =>
            TaskEx.Apply(
                TaskEx.Apply(
                    TaskEx.Return(Prelude.Curry<Option<ValueTuple<T1, T2, T3, T4, T5, T6, T7>>, Option<TNew>, Option<ValueTuple<T1, T2, T3, T4, T5, T6, T7, ValueTuple<TNew>>>>(
                        (o, n) => Append<T1, T2, T3, T4, T5, T6, T7, TNew>(o, n))),
                    optTask),
                newOptTask);

        /// <summary>
        /// The tuple is built only inside the Bind callback on opt and the Map callback on newOpt.
        /// For example, options holding 1 and "a" give an option holding (1, "a"), while an empty
        /// newOpt gives an empty result.
        /// </summary>
        private static Option<ValueTuple<T1, TNew>> Append<T1, TNew>(this Option<T1> opt, Option<TNew> newOpt) =>
            opt.Bind(v1 => newOpt.Map(vn => new ValueTuple<T1, TNew>(v1, vn)));

        /// <summary>
        /// Unpacks the pair held by opt and rebuilds a three-element tuple with n appended, so no
        /// tuple ends up nested inside another.
        /// </summary>
        private static Option<ValueTuple<T1, T2, TNew>> Append<T1, T2, TNew>(this Option<ValueTuple<T1, T2>> opt,
            Option<TNew> newOpt) =>
            opt.Bind(t => newOpt.Map(n => new ValueTuple<T1, T2, TNew>(t.Item1, t.Item2, n)));

        private static Option<ValueTuple<T1, T2, T3, TNew>> Append<T1, T2, T3, TNew>(
            this Option<ValueTuple<T1, T2, T3>> opt,
            Option<TNew> newOpt) =>
            opt.Bind(t => newOpt.Map(n => new ValueTuple<T1, T2, T3, TNew>(t.Item1, t.Item2, t.Item3, n)));

        private static Option<ValueTuple<T1, T2, T3, T4, TNew>> Append<T1, T2, T3, T4, TNew>(
            this Option<ValueTuple<T1, T2, T3, T4>> opt,
            Option<TNew> newOpt) =>
            opt.Bind(t => newOpt.Map(n =>
                new ValueTuple<T1, T2, T3, T4, TNew>(t.Item1, t.Item2, t.Item3, t.Item4, n)));

        private static Option<ValueTuple<T1, T2, T3, T4, T5, TNew>> Append<T1, T2, T3, T4, T5, TNew>(
            this Option<ValueTuple<T1, T2, T3, T4, T5>> opt,
            Option<TNew> newOpt) =>
            opt.Bind(t => newOpt.Map(n =>
                new ValueTuple<T1, T2, T3, T4, T5, TNew>(t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, n)));

        private static Option<ValueTuple<T1, T2, T3, T4, T5, T6, TNew>> Append<T1, T2, T3, T4, T5, T6, TNew>(
            this Option<ValueTuple<T1, T2, T3, T4, T5, T6>> opt,
            Option<TNew> newOpt) =>
            opt.Bind(t => newOpt.Map(n =>
                new ValueTuple<T1, T2, T3, T4, T5, T6, TNew>(t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6, n)));

        /// <summary>
        /// The eight-argument ValueTuple constructor throws an ArgumentException unless its last
        /// argument is itself a ValueTuple, so n is wrapped in new ValueTuple&lt;TNew&gt;(n) after
        /// Item7.
        /// </summary>
        private static Option<ValueTuple<T1, T2, T3, T4, T5, T6, T7, ValueTuple<TNew>>> Append<T1, T2, T3, T4, T5, T6,
            T7, TNew>(
            this Option<ValueTuple<T1, T2, T3, T4, T5, T6, T7>> opt,
            Option<TNew> newOpt) =>
            opt.Bind(t => newOpt.Map(n =>
                new ValueTuple<T1, T2, T3, T4, T5, T6, T7, ValueTuple<TNew>>(t.Item1, t.Item2, t.Item3, t.Item4,
                    t.Item5, t.Item6, t.Item7, new ValueTuple<TNew>(n))));
    }
}
