using System;
using System.Collections;
using System.Collections.Generic;

namespace FunctionalProgramming;

/// <summary>
/// Структура данных пальцевое дерево
/// </summary>
/// <typeparam name="T">Тип элементов</typeparam>
public class FingerTree<T> : IEnumerable<T>
{
    /// <summary>
    /// A front or rear list never keeps more than this many items; the extra ones spill into the
    /// middle tree.
    /// </summary>
    private const int Threshold = 4;

    private readonly FList<T> front;
    /// <summary>
    /// Null means no middle level; the enumerator and Count treat null as empty.
    /// </summary>
    private readonly FingerTree<T>? middle;
    /// <summary>
    /// Rear is stored newest-first because AddLast conses onto it, so enumeration reverses it.
    /// </summary>
    private readonly FList<T> rear;

    private FingerTree(FList<T> front, FingerTree<T>? middle, FList<T> rear)
    {
        this.front = front;
        this.middle = middle;
        this.rear = rear;
    }

    /// <summary>
    /// Количество элементов
    /// </summary>
    public int Count => front.Count() + (middle?.Count ?? 0) + rear.Count();

    /// <summary>
    /// Пустое дерево
    /// </summary>
    public bool IsEmpty => front.IsEmpty && rear.IsEmpty && (middle == null || middle.IsEmpty);

    /// <summary>
    /// Создает пустое дерево
    /// </summary>
    /// <returns></returns>
    public static FingerTree<T> Empty => new(FList<T>.Empty, null, FList<T>.Empty);

    /// <summary>
    /// Добавляет элемент в начало дерева
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public FingerTree<T> AddFirst(T item)
    {
        // The new item becomes the head, so Take keeps the newest four and Skip yields the older
        // ones; with four items in front, adding a fifth leaves four in front and one spilled.
        var addFront = front.Cons(item);
        var newFront = addFront.Take(Threshold);
        var overflow = addFront.Skip(Threshold);

        if (overflow.IsEmpty == false)
        {
            // Spilled items become the front of a new subtree that is joined before the existing
            // middle, since they are newer than every item there.
            var mid = middle == null ? new FingerTree<T>(overflow, null, FList<T>.Empty) :
                        new FingerTree<T>(overflow, null, FList<T>.Empty).Concat(middle);
            return new FingerTree<T>(newFront, mid, rear);
        }
        // No spill, so the list with the new item is used directly; newFront would be the same
        // contents.
        return new FingerTree<T>(addFront, middle, rear);
    }

    /// <summary>
    /// Добавляет элемент в конец дерева
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public FingerTree<T> AddLast(T item)
    {
        // Rear holds the newest item first, so Take keeps the most recent four and the oldest ones
        // spill.
        var addRear = rear.Cons(item);
        var newRear = addRear.Take(Threshold);
        var overflow = addRear.Skip(Threshold);

        if (overflow.IsEmpty == false)
        {
            var mid = middle == null ? new FingerTree<T>(overflow, null, FList<T>.Empty) :
                        middle.Concat(new FingerTree<T>(overflow, null, FList<T>.Empty));
            return new FingerTree<T>(front, mid, newRear);
        }
        return new FingerTree<T>(front, middle, addRear);
    }

    /// <summary>
    /// Удаление одного или нескольких элементов по условию
    /// </summary>
    /// <param name="predicate"></param>
    /// <returns></returns>
    public FingerTree<T> Remove(Func<T, bool> predicate)
    {
        // Filtering is applied at every level, so matching items are removed from front, middle
        // and rear alike.
        var newMid = middle?.Remove(predicate);
        return new FingerTree<T>(RemoveFlist(front, predicate), newMid, RemoveFlist(rear, predicate));
    }

    private static FList<T> RemoveFlist(FList<T> list, Func<T, bool> predicate)
    {
        var acc = FList<T>.Empty;
        foreach (T t in list)
        {
            if (predicate(t) == false)
            {
                // Consing builds the kept items in reverse, which the final Reverse undoes to
                // preserve the original order.
                acc = acc.Cons(t);
            }
        }

        return acc.Reverse();
    }

    /// <summary>
    /// Объеденение с другим деревом
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public FingerTree<T> Concat(FingerTree<T> other)
    {
        // An empty side returns the other tree unchanged, so no extra levels are created.
        if (IsEmpty)
        {
            return other;
        }
        if (other.IsEmpty)
        {
            return this;
        }
        // This tree's rear, turned back into insertion order, and the other tree's front and middle
        // go after this middle; the result keeps this front and takes the other tree's rear.
        var joined = new FingerTree<T>(rear.Reverse().AddRangeLast(other.front), other.middle, FList<T>.Empty);
        var mid = middle == null ? joined : middle.Concat(joined);
        return new FingerTree<T>(front, mid, other.rear);
    }

    /// <summary>
    ///  перечислятель
    /// </summary>
    /// <returns></returns>
    public IEnumerator<T> GetEnumerator()
    {
        foreach (var item in front)
        {
            yield return item;
        }
        // The middle is a whole tree and is enumerated recursively between front and rear.
        if (middle != null)
        {
            foreach (var item in middle)
            {
                yield return item;
            }
        }

        // Rear is stored newest-first, so it is reversed to give insertion order.
        foreach (var item in rear.Reverse())
        {
            yield return item;
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
