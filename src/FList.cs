using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace FunctionalProgramming;

/// <summary>
/// Кольцо для последовательности контейнеров данных
/// </summary>
public static class FList
{
    /// <summary>
    /// Пустая последовательность
    /// </summary>
    public static Empty Empty => Empty.Instance;

    /// <summary>
    /// Создает пустой список или заполненный
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="values"></param>
    /// <returns></returns>
    public static FList<T> CreateRange<T>(ReadOnlySpan<T> values)
    {
        // Values are consed from last to first so the list ends up in span order; an empty span
        // gives the shared Empty instance.
        var result = FList<T>.Empty;
        if (values.Length != 0)
        {
            for (var i = values.Length - 1; i >= 0; i--)
            {
                result = result.Cons(values[i]);
            }
        }

        return result;
    }

    /// <summary>
    /// Создает пустой список или заполненный
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="values"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static FList<T> CreateRange<T>(IEnumerable<T> values)
    {
        ArgumentNullException.ThrowIfNull(values);

        // An FList is returned as is; it is immutable, so sharing it is harmless.
        if (values is FList<T> result)
        {
            return result;
        }

        using var enumerator = values.GetEnumerator();

        // Consing while enumerating builds the list backwards, so it is reversed once at the end;
        // this gives one pass over the source and works for sources that can be enumerated only
        // once.
        result = FList<T>.Empty;
        while (enumerator.MoveNext())
        {
            result = result.Cons(enumerator.Current);
        }

        return result.Reverse();
    }
}

/// <summary>
/// Коллекция на указателях
/// </summary>
/// <typeparam name="T"></typeparam>
[CollectionBuilder(typeof(FList), nameof(FList.CreateRange))]
public sealed class FList<T> : IEquatable<FList<T>>, IEnumerable<T>
{
    /// <summary>
    /// A single empty instance is shared by every empty list of this element type.
    /// </summary>
    private static readonly Lazy<FList<T>> _empty = new(() => new FList<T>());

    /// <summary>
    /// Null only in the empty instance; nonempty nodes always point at a list, ending in the shared
    /// Empty.
    /// </summary>
    private readonly FList<T> _tail;

    /// <summary>
    /// Элемент коллекции
    /// </summary>
    public T Head { get; }

    /// <summary>
    /// Указатель на последующие элементы коллекции
    /// </summary>
    public FList<T> Tail => _tail;

    /// <summary>
    /// Флаг, определяет была ли создана коллекция посредством конструктора
    /// </summary>
    public bool IsEmpty { get; }

    /// <summary>
    /// Any empty tail is replaced by the shared Empty so every list ends at the same empty node.
    /// </summary>
    private FList(T head, FList<T> tail)
    {
        Head = head;
        _tail = tail.IsEmpty ? Empty : tail;
        IsEmpty = false;
    }

    /// <summary>
    /// Used only for the shared empty instance; Head and the tail are placeholders and must not be
    /// read when IsEmpty is true.
    /// </summary>
    private FList()
    {
        IsEmpty = true;
        Head = default!;
        _tail = null!;
    }

    /// <summary>
    /// Consing never changes the tail, so lists share their tails and each call allocates exactly
    /// one node.
    /// </summary>
    internal static FList<T> Cons(T head, FList<T> tail) =>
                tail.IsEmpty ? new FList<T>(head, Empty) : new FList<T>(head, tail);

    internal FList<T> Cons(T element) => Cons(element, this);

    /// <summary>
    /// Добавить в начало коллекции указанный элемент
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    public FList<T> AddFirst(T element) => Cons(element, this);

    /// <summary>
    /// Добавить в конец коллекции указанный элемент
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public FList<T> AddLast(T value)
    {
        // The whole list is rebuilt by recursion, so the cost is linear and stack depth equals the
        // length; [1,2] plus 3 gives [1,2,3].
        FList<T> IterateEnd(FList<T> list)
        {
            return list.IsEmpty
                ? new FList<T>(value, Empty)
                : IterateEnd(list.Tail).Cons(list.Head);
        }

        // An empty list gives a single-node list holding value.
        return IsEmpty == false ? IterateEnd(this) : new FList<T>(value, Empty);
    }

    /// <summary>
    /// Добавить список в начало
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public FList<T> AddRangeFirst(FList<T> other) => other.IsEmpty ? this :
        IsEmpty == false ? AddRangeFirst(other.Tail).Cons(other.Head) : other;

    /// <summary>
    /// Добавление ковариантных типов в специализированный список
    /// </summary>
    /// <typeparam name="TDerived"></typeparam>
    /// <param name="other"></param>
    /// <returns></returns>
    public FList<T> AddRangeFirst<TDerived>(FList<TDerived> other) where TDerived : T
        => other.IsEmpty == false ? AddRangeFirst(other.Tail).Cons(other.Head) : this;

    /// <summary>
    /// Добавить список в конец
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public FList<T> AddRangeLast(FList<T> other)
    {
        // Copies the nodes of this list in front of other, which is shared unchanged as the tail;
        // [1,2] and [3] give [1,2,3].
        FList<T> AddTail(FList<T> node, FList<T> tail) =>
            node.IsEmpty == false ? AddTail(node.Tail, tail).Cons(node.Head) : tail;

        return other.IsEmpty == false ? AddTail(this, other) : this;
    }

    /// <summary>
    /// Добавление конвариантных типов в специализированный список
    /// </summary>
    /// <typeparam name="TDerived"></typeparam>
    /// <param name="other"></param>
    /// <returns></returns>
    public FList<T> AddRangeLast<TDerived>(FList<TDerived> other) where TDerived : T =>
        IsEmpty == false ? Tail.AddRangeLast(other).Cons(Head) :
        other.Select(static x => (T)x!);

    /// <summary>
    /// Создает пустой список
    /// </summary>
    public static FList<T> Empty => _empty.Value;

    /// <summary>
    /// Перечислитель
    /// </summary>
    /// <returns></returns>
    public IEnumerator<T> GetEnumerator()
    {
        // Walks the nodes without recursion, so long lists do not exhaust the stack.
        FList<T> n = this;
        while (n.IsEmpty == false)
        {
            yield return n.Head;
            n = n.Tail;
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Сравнение
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool Equals(FList<T>? other)
    {
        // Lists compare by content, element by element, recursing once per node, so very long
        // lists use deep recursion.
        if (other is null)
        {
            return false;
        }
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        // Every empty list is equal, regardless of instance.
        if (IsEmpty && other.IsEmpty)
        {
            return true;
        }
        return EqualityComparer<T>.Default.Equals(Head, other.Head) && Equals(_tail, other._tail);
    }

    /// <summary>
    /// Сравнение
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object? obj) => ReferenceEquals(this, obj) || (obj is FList<T> other && Equals(other));

    /// <summary>
    /// Хэширование
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode() => HashCode.Combine(Head, _tail, IsEmpty);

    /// <summary>
    /// Calls Equals on the left operand, so a null left operand throws instead of comparing.
    /// </summary>
    public static bool operator ==(FList<T> @this, FList<T> other) => @this.Equals(other);
    public static bool operator !=(FList<T> @this, FList<T> other) => !(@this == other);

    /// <summary>
    /// Неявное преобразование в пустую коллекцию
    /// </summary>
    /// <param name="_"></param>
    /// <returns></returns>
    public static implicit operator FList<T>(Empty _) => Empty;

    /// <summary>
    /// Shows only the head, not the whole list.
    /// </summary>
    public override string ToString() => IsEmpty == false ? $"{nameof(Head)}={Head}" : "Empty";
}
