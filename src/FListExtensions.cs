using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace FunctionalProgramming;

/// <summary>
/// Набор методов расширения списка FList
/// </summary>
public static class FListExtensions
{
    /// <summary>
    /// Выполняет проецирование
    /// </summary>
    /// <typeparam name="TIn"></typeparam>
    /// <typeparam name="TOut"></typeparam>
    /// <param name="list"></param>
    /// <param name="selector"></param>
    /// <returns></returns>
    public static FList<TOut> Select<TIn, TOut>(this FList<TIn> list, Func<TIn, TOut> selector) =>
        list.IsEmpty == false ? Select(list.Tail, selector).Cons(selector(list.Head)) : FList.Empty;

    /// <summary>
    /// Выполняет фильтрацию
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="predicate"></param>
    /// <returns></returns>
    public static FList<T> Where<T>(this FList<T> list, Func<T, bool> predicate)
    {
        // Recursion reaches the end first and then conses matching items on the way back, keeping
        // the original order; stack depth equals the length.
        if (list.IsEmpty)
        {
            return list;
        }

        var tail = Where(list.Tail, predicate);

        return predicate(list.Head) == false ? tail : tail.Cons(list.Head);
    }

    /// <summary>
    /// Убирает дубликаты
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <returns></returns>
    public static FList<T> Distinct<T>(this FList<T> list) => list.Distinct(EqualityComparer<T>.Default);

    /// <summary>
    /// Убирает дубликаты
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="comparer"></param>
    /// <returns></returns>
    public static FList<T> Distinct<T>(this FList<T> list, IEqualityComparer<T> comparer)
    {
        // The first occurrence is kept: the head stays, and its later duplicates are removed from
        // the tail before the tail is deduplicated. [1,2,1] gives [1,2]. The cost is quadratic.
        if (list.IsEmpty)
        {
            return FList<T>.Empty;
        }

        var unique = Distinct(list.Tail.RemoveAll(item => comparer.Equals(item, list.Head)), comparer);

        return unique.Cons(list.Head);
    }

    /// <summary>
    /// Проецирует каждый элемент последовательности в перечисляемый объект flist
    /// объединяет полученные последовательности в одну объединенную последовательность.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TR"></typeparam>
    /// <param name="list"></param>
    /// <param name="selector"></param>
    /// <returns></returns>
    public static FList<TR> SelectMany<T, TR>(this FList<T> list, Func<T, FList<TR>> selector) =>
        list.IsEmpty == false ? SelectMany(list.Tail, selector).AddRangeFirst(selector(list.Head)) : FList<TR>.Empty;

    /// <summary>
    /// Проецирует каждый элемент последовательности в перечисляемый объект flist
    /// объединяет полученные последовательности в одну объединенную последовательность.
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    /// <typeparam name="TCollection"></typeparam>
    /// <typeparam name="TResult"></typeparam>
    /// <param name="fList"></param>
    /// <param name="collectionSelector"></param>
    /// <param name="resultSelector"></param>
    /// <returns></returns>
    public static FList<TResult> SelectMany<TSource, TCollection, TResult>(
        this FList<TSource> fList,
        Func<TSource, FList<TCollection>> collectionSelector,
        Func<TSource, TCollection, TResult> resultSelector)
    {
        if (fList.IsEmpty)
        {
            return FList<TResult>.Empty;
        }

        // Results for the head come first, followed by results for the rest, so the order follows
        // the source list.
        var firstList = collectionSelector(fList.Head).Select(item => resultSelector(fList.Head, item));
        return SelectMany(fList.Tail, collectionSelector, resultSelector).AddRangeFirst(firstList);
    }

    /// <summary>
    /// Подсчитывает количество
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <returns></returns>
    public static int Count<T>(this FList<T> list)
    {
        // Counts by walking the whole list; the length is not stored, so each call costs linear
        // time.
        if (list.IsEmpty)
        {
            return 0;
        }

        int count = 0;
        list.ForEach(_ => count++);
        return count;
    }

    /// <summary>
    /// Добавляет в конец
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="element"></param>
    /// <returns></returns>
    public static FList<T> Add<T>(this Empty list, T element) => FList<T>.Empty.Cons(element);

    /// <summary>
    /// Добавляет в конец
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="element"></param>
    /// <returns></returns>
    [Obsolete]
    public static FList<T> Add<T>(this FList<T> list, T element) => list.Cons(element);

    /// <summary>
    /// Добавляет в начало
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="other"></param>
    /// <returns></returns>
    [Obsolete]
    public static FList<T> AddRange<T>(this FList<T> list, FList<T> other)
        => other.IsEmpty ? list : list.IsEmpty == false ? list.AddRange(other.Tail).Cons(other.Head) : other;

    /// <summary>
    /// Добавление конвариантных типов в специализированный список
    /// </summary>
    /// <typeparam name="TBase"></typeparam>
    /// <typeparam name="TDerived"></typeparam>
    /// <param name="list"></param>
    /// <param name="other"></param>
    /// <returns></returns>
    [Obsolete("см. AddRangeFirst<TDerived>(FList<TDerived> other) и AddRangeLast<TDerived>(FList<TDerived> other)")]
    public static FList<TBase> AddRangeCovariant<TBase, TDerived>(this FList<TBase> list, FList<TDerived> other)
        where TDerived : TBase =>
        other.IsEmpty == false ? list.AddRangeCovariant(other.Tail).Cons(other.Head) : list;

    /// <summary>
    /// Добавляет другой список
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="other"></param>
    /// <returns></returns>
    public static FList<T> Concat<T>(this FList<T> list, FList<T> other) => list.AddRangeLast(other);

    /// <summary>
    /// Удаляет элемент
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="element"></param>
    /// <returns></returns>
    public static FList<T> Remove<T>(this FList<T> list, T element)
    {
        if (list.IsEmpty)
        {
            return list;
        }
        // Only the first match is removed, compared with object.Equals, which boxes value types.
        if (Equals(list.Head, element))
        {
            return list.Tail;
        }

        var updatedList = list.Tail.Remove(element);
        // When nothing was removed below, the original list is returned, so callers can use a
        // reference check to tell that nothing changed.
        return ReferenceEquals(updatedList, list.Tail) == false ? updatedList.Cons(list.Head) : list;
    }

    /// <summary>
    /// Удаляет несколько элементов по условию
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="predicate"></param>
    /// <returns></returns>
    public static FList<T> RemoveAll<T>(this FList<T> list, Func<T, bool> predicate) =>
        list.Where(item => predicate(item) == false);

    /// <summary>
    /// Конвертирует в ImmutableArray
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <returns></returns>
    public static ImmutableArray<T> ToImmutableArray<T>(this FList<T> list)
    {
        if (list.IsEmpty)
        {
            return ImmutableArray<T>.Empty;
        }

        // Capacity equals the exact count; MoveToImmutable requires the builder to be full, and
        // this call fills it.
        var builder = ImmutableArray.CreateBuilder<T>(list.Count());

        list.ForEach(item => builder.Add(item));

        return builder.MoveToImmutable();
    }

    /// <summary>
    /// Конвертирует в FList
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="collection"></param>
    /// <returns></returns>
    public static FList<T> ToFList<T>(this IEnumerable<T> collection)
        => collection as FList<T> ?? FList.CreateRange(collection);

    /// <summary>
    /// Перебор коллекции
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fList"></param>
    /// <param name="func"></param>
    public static void ForEach<T>(this FList<T> fList, Action<T> func)
    {
        // The parameter is reused as a cursor; callers keep their own reference to the list.
        while (fList.IsEmpty == false)
        {
            func(fList.Head);
            fList = fList.Tail;
        }
    }

    /// <summary>
    /// Перебор коллекции (элемент + индекс)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fList"></param>
    /// <param name="func"></param>
    public static void ForEach<T>(this FList<T> fList, Action<T, int> func)
    {
        int index = 0;
        while (fList.IsEmpty == false)
        {
            func(fList.Head, index);
            fList = fList.Tail;
            index++;
        }
    }

    /// <summary>
    /// Перебор коллекции (асинхронно)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fList"></param>
    /// <param name="func"></param>
    public static async Task ForEach<T>(this FList<T> fList, Func<T, Task> func)
    {
        while (fList.IsEmpty == false)
        {
            // Each item is awaited before the next, without capturing the synchronization context.
            await func(fList.Head).ConfigureAwait(false);
            fList = fList.Tail;
        }
    }

    /// <summary>
    /// Перебор коллекции (элемент + индекс) (асинхронно)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fList"></param>
    /// <param name="func"></param>
    public static async Task ForEach<T>(this FList<T> fList, Func<T, int, Task> func)
    {
        int index = 0;
        while (fList.IsEmpty == false)
        {
            await func(fList.Head, index).ConfigureAwait(false);
            fList = fList.Tail;
            index++;
        }
    }

    /// <summary>
    /// Обращает последовательность в FList
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fList"></param>
    /// <returns></returns>
    public static FList<T> Reverse<T>(this FList<T> fList)
    {
        // Consing each item onto a new list reverses the order in one pass with one new node per
        // item.
        var result = FList<T>.Empty;
        while (fList.IsEmpty == false)
        {
            result = result.Cons(fList.Head);
            fList = fList.Tail;
        }

        return result;
    }

    /// <summary>
    /// Применяет аккумулятор к FList
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    /// <typeparam name="TAccumulate"></typeparam>
    /// <param name="list"></param>
    /// <param name="seed"></param>
    /// <param name="accumulator"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static TAccumulate Aggregate<TSource, TAccumulate>(
        this FList<TSource> list,
        TAccumulate seed,
        Func<TAccumulate, TSource, TAccumulate> accumulator)
    {
        ArgumentNullException.ThrowIfNull(accumulator);

        // The lambda captures seed and updates it in place, so the items are folded from left to
        // right.
        list.ForEach(source => seed = accumulator(seed, source));
        return seed;
    }

    /// <summary>
    /// Применяет аккумулятор к FList (асинхронно)
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    /// <typeparam name="TAccumulate"></typeparam>
    /// <param name="list"></param>
    /// <param name="seed"></param>
    /// <param name="accumulator"></param>
    /// <returns></returns>
    [SuppressMessage("Major Code Smell", "S2223:Non-constant static fields should not be visible", Justification = "False positive.")]
    public static async Task<TAccumulate> Aggregate<TSource, TAccumulate>(
        this FList<TSource> list,
        TAccumulate seed,
        Func<TAccumulate, TSource, Task<TAccumulate>> accumulator)
    {
        // Steps run one after another; each step's result becomes the seed for the next.
        await list.ForEach(
            async source => seed = await accumulator(seed, source).ConfigureAwait(continueOnCapturedContext: false))
            .ConfigureAwait(continueOnCapturedContext: false);

        return seed;
    }

    /// <summary>
    /// Применяет аккумулятор к FList параллельно
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    /// <typeparam name="TAccumulate"></typeparam>
    /// <param name="list"></param>
    /// <param name="seed"></param>
    /// <param name="selector"></param>
    /// <param name="reducer"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static async Task<TAccumulate> AggregateParallel<TSource, TAccumulate>(
        this FList<TSource> list,
        TAccumulate seed,
        Func<TSource, Task<TAccumulate>> selector,
        Func<TAccumulate, TAccumulate, TAccumulate> reducer)
    {
        ArgumentNullException.ThrowIfNull(selector);
        ArgumentNullException.ThrowIfNull(reducer);

        var tasks = new List<Task<TAccumulate>>();
        // Every selector is started before any is awaited, so all selectors run concurrently.
        list.ForEach(item => tasks.Add(selector(item)));

        // WhenAll returns the results in list order, so the reducer folds them left to right
        // whatever order they finished in.
        var results = await Task.WhenAll(tasks).ConfigureAwait(continueOnCapturedContext: false);
        return results.Aggregate(seed, reducer);
    }

    /// <summary>
    /// Выполняет проецирование (когда удобно отфильтровать некорректные значения)
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    /// <typeparam name="TResult"></typeparam>
    /// <param name="list"></param>
    /// <param name="chooser"></param>
    /// <returns></returns>
    public static FList<TResult> Choose<TSource, TResult>(
        this FList<TSource> list,
        Func<TSource, Option<TResult>> chooser)
    {
        if (list.IsEmpty)
        {
            return FList<TResult>.Empty;
        }

        var tail = list.Tail.Choose(chooser);

        // Items whose Option is None are dropped; the rest keep their order. Recursion depth
        // equals the list length.
        return chooser(list.Head).Match(
            value => tail.Cons(value),
            () => tail);
    }

    /// <summary>
    /// Проверка по условию
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fList"></param>
    /// <param name="predicate"></param>
    /// <returns></returns>
    public static bool Any<T>(this FList<T> fList, Func<T, bool> predicate)
    {
        while (fList.IsEmpty == false)
        {
            if (predicate(fList.Head))
            {
                return true;
            }
            fList = fList.Tail;
        }
        return false;
    }

    /// <summary>
    /// Выполняет сравнение с помощью предиката
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="predicate"></param>
    /// <returns></returns>
    public static bool All<T>(this FList<T> list, Func<T, bool> predicate)
    {
        while (list.IsEmpty == false)
        {
            if (predicate(list.Head) == false)
            {
                return false;
            }
            list = list.Tail;
        }
        return true;
    }

    /// <summary>
    /// Возвращает первый элемент последовательности,
    /// Если список пуст выбрасывает System.InvalidOperationException
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static T First<T>(this FList<T> list) => list.IsEmpty == false ? list.Head :
        throw new InvalidOperationException("List is empty");

    /// <summary>
    /// Возвращает первый элемент последовательности,
    /// Если список пуст default
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <returns></returns>
    public static T? FirstOrDefault<T>(this FList<T> list) => list.IsEmpty == false ? list.Head : default;

    /// <summary>
    /// Возвращает первый элемент последовательности согласно предикату
    /// Если список пуст default
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="predicate"></param>
    /// <returns></returns>
    public static T? FirstOrDefault<T>(this FList<T> list, Func<T, bool> predicate)
    {
        // Returns the first match; a matched value equal to default is indistinguishable from a
        // miss.
        while (list.IsEmpty == false)
        {
            if (predicate(list.Head))
            {
                return list.Head;
            }

            list = list.Tail;
        }
        return default;
    }

    /// <summary>
    /// Возвращает последний элемент последовательности
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <returns></returns>
    public static T Last<T>(this FList<T> list) => list.IsEmpty == false ?
        (list.Tail.IsEmpty ? list.Head : list.Tail.Last()) :
        throw new InvalidOperationException("List is empty");

    /// <summary>
    /// Возвращает последний элемент последовательности,
    /// Если список пуст вернет default(T)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <returns></returns>
    public static T? LastOrDefault<T>(this FList<T> list) =>
        list.IsEmpty == false ? (list.Tail.IsEmpty ? list.Head : list.Tail.Last()) : default;

    /// <summary>
    ///  Возвращает последний элемент последовательности согласно предикату, или значение по умолчанию, если ничего не найдено.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="predicate"></param>
    /// <returns></returns>
    public static T? LastOrDefault<T>(this FList<T> list, Func<T, bool> predicate)
    {
        // Every item is scanned so that the last match wins.
        T? current = default;
        bool isFound = false;

        while (list.IsEmpty == false)
        {
            if (predicate(list.Head))
            {
                current = list.Head;
                isFound = true;
            }
            list = list.Tail;
        }

        // When nothing matches, current is still default, so this branch returns the same value
        // either way.
        if (isFound == false)
        {
            return default;
        }
        return current;
    }

    /// <summary>
    /// Определяет, содержится ли указанный значение в FList
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool Contains<T>(this FList<T> list, T value) => list.Contains(value, EqualityComparer<T>.Default);

    /// <summary>
    /// Определяет, содержится ли указанный значение в FList
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="value"></param>
    /// <param name="comparer"></param>
    /// <returns></returns>
    public static bool Contains<T>(this FList<T> list, T value, IEqualityComparer<T> comparer)
    {
        while (list.IsEmpty == false)
        {
            if (comparer.Equals(list.Head, value))
            {
                return true;
            }

            list = list.Tail;
        }

        return false;
    }

    /// <summary>
    /// Пропускает указанное количество элементов
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static FList<T> Skip<T>(this FList<T> list, int count)
    {
        // A count larger than the length gives an empty list; a zero or negative count returns the
        // list unchanged.
        while (count > 0 && list.IsEmpty == false)
        {
            list = list.Tail;
            count--;
        }
        return list;
    }

    /// <summary>
    /// Возвращает указанное количество элементов
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static FList<T> Take<T>(this FList<T> list, int count) =>
        list.IsEmpty || count <= 0 ? FList<T>.Empty : list.Tail.Take(count - 1).Cons(list.Head);
}
