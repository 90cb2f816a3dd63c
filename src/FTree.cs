/*
 * Keeps values in an immutable, height-balanced binary search tree ordered by CompareTo. Add and
 * Remove never change a node: they rebuild the path from the root down to the changed spot, call
 * Rebalance on each rebuilt node on the way back up, and share every untouched subtree. Adding a
 * value that is already present returns the same tree, so each value is stored at most once.
 * InOrder yields the values in ascending order.
 */
using System;
using System.Collections.Generic;

namespace FunctionalProgramming;

/// <summary>
/// Неизменяемое двоичное дерево поиска. Автобалансируется
/// </summary>
/// <typeparam name="T"></typeparam>
internal sealed class FTree<T> : IEquatable<FTree<T>> where T : IComparable<T>
{
    /// <summary>
    /// The empty tree is a single shared instance that is created on first use. Only this instance
    /// has null children and height 0.
    /// </summary>
    private static readonly Lazy<FTree<T>> _empty = new(() => new FTree<T>());

    private readonly FTree<T>? _left;
    private readonly FTree<T>? _right;
    private readonly int _height;

    /// <summary>
    /// Текующее значение
    /// </summary>
    public T Value { get; }

    /// <summary>
    /// Левое поддерево
    /// </summary>
    public FTree<T>? Left => _left;

    /// <summary>
    /// Правое поддерево
    /// </summary>
    public FTree<T>? Right => _right;

    /// <summary>
    /// Создано пустым
    /// </summary>
    public bool IsEmpty { get; }

    /// <summary>
    /// Empty children are swapped for the shared Empty, so Left and Right are never null on a
    /// non-empty node. A leaf gets height 1 + max(0, 0) = 1.
    /// </summary>
    internal FTree(T value, FTree<T> left, FTree<T> right)
    {
        Value = value;
        _left = left.IsEmpty ? Empty : left;
        _right = right.IsEmpty ? Empty : right;
        _height = 1 + Math.Max(_left.Height, _right.Height);
        IsEmpty = false;
    }

    private FTree()
    {
        IsEmpty = true;
        Value = default;
        _left = null;
        _right = null;
        _height = 0;
    }

    /// <summary>
    /// Получить пустое дерево
    /// </summary>
    public static FTree<T> Empty => _empty.Value;

    private int Height => _height;

    /// <summary>
    /// Only valid on a non-empty node, which always has non-null children.
    /// </summary>
    private int Balance => Left.Height - Right.Height;

    /// <summary>
    /// Добавить значение в дерево с ребалансировкой
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public FTree<T> Add(T value)
    {
        if (IsEmpty)
        {
            return new FTree<T>(value, Empty, Empty);
        }

        // A result of 0 means the value is already stored, and the tree is returned unchanged.
        int compareTo = value.CompareTo(Value);

        var left = Left;
        var right = Right;

        if (compareTo < 0)
        {
            left = Left.Add(value);
        }
        else if (compareTo > 0)
        {
            right = Right.Add(value);
        }
        else
        {
            return this;
        }

        var newTree = new FTree<T>(Value, left, right);
        return newTree.Rebalance();
    }

    /// <summary>
    /// A node is out of balance when its subtree heights differ by 2 or more. The sign of the
    /// child's balance decides between a single and a double rotation. Adding 1, 2, 3 gives balance
    /// -2 at 1 with the right child at -1, so RotateLeft makes 2 the root. Adding 3, 1, 2 gives +2
    /// at 3 with the left child at -1, so RotateLeftRight also makes 2 the root.
    /// </summary>
    private FTree<T> Rebalance()
    {
        if (Balance > 1)
        {
            // Left is non-empty here because Balance > 1 means its height is at least 2.
            if (Left.Balance < 0)
            {
                return RotateLeftRight();
            }

            return RotateRight();
        }

        if (Balance < -1)
        {
            if (Right.Balance > 0)
            {
                return RotateRightLeft();
            }
            return RotateLeft();
        }

        return this;
    }

    private FTree<T> RotateRight() =>
        new(Left.Value, Left.Left, new FTree<T>(Value, Left.Right, Right));

    private FTree<T> RotateLeft() =>
        new(Right.Value, new FTree<T>(Value, Left, Right.Left), Right.Right);

    private FTree<T> RotateLeftRight() => new(
        Left.Right.Value,
        new FTree<T>(Left.Value, Left.Left, Left.Right.Left),
        new FTree<T>(Value, Left.Right.Right, Right));

    private FTree<T> RotateRightLeft() => new(
        Right.Left.Value,
        new FTree<T>(Value, Left, Right.Left.Left),
        new FTree<T>(Right.Value, Right.Left.Right, Right.Right));

    /// <summary>
    /// Удалить значение из дерева с ребалансировкой
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public FTree<T> Remove(T value)
    {
        if (IsEmpty)
        {
            return this;
        }

        // If the value is not found, the search ends at an empty subtree, which is returned as is.
        // The path is still rebuilt, and it holds the same contents.
        int compareTo = value.CompareTo(Value);

        var left = Left;
        var right = Right;

        if (compareTo < 0)
        {
            left = Left.Remove(value);
        }
        else if (compareTo > 0)
        {
            right = Right.Remove(value);
        }
        else
        {
            if (Left.IsEmpty)
            {
                return Right;
            }
            if (Right.IsEmpty)
            {
                return Left;
            }
            else
            {
                // A node with two children takes the smallest value of its right subtree, which is
                // its in-order successor, and that value is then removed from the right side.
                // Removing 5 from root 5 (left 3, right 8 with left 7) makes 7 the root with right
                // subtree 8.
                var minValue = Right.FindMin();
                right = Right.Remove(minValue);
                return new FTree<T>(minValue, Left, right).Rebalance();
            }
        }

        return new FTree<T>(Value, left, right).Rebalance();
    }

    /// <summary>
    /// Follows left children down to the leftmost node. It is only called on non-empty subtrees.
    /// </summary>
    private T FindMin() => !Left.IsEmpty ? Left.FindMin() : Value;

    /// <summary>
    /// Получить отсортированную последовательность
    /// </summary>
    /// <returns></returns>
    public IEnumerable<T> InOrder()
    {
        if (IsEmpty == false)
        {
            // Each value passes up through one nested iterator per level above it.
            foreach (T item in Left.InOrder())
            {
                yield return item;
            }
            yield return Value;
            foreach (T item in Right.InOrder())
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Проверка на равенство
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool Equals(FTree<T>? other)
    {
        if (other is null)
        {
            return false;
        }
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        if (IsEmpty && other.IsEmpty)
        {
            return true;
        }

        // The comparison is structural. Trees that hold the same values but have different shapes
        // are not equal.
        return IsEmpty == false && EqualityComparer<T>.Default.Equals(Value, other.Value)
            && Left.Equals(other.Left) && Right.Equals(other.Right);
    }

    /// <summary>
    /// Проверка на равенство
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object? obj) => ReferenceEquals(this, obj) || (obj is FTree<T> other && Equals(other));

    /// <summary>
    /// Хещирование
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode() => HashCode.Combine(Value, _left, _right, IsEmpty);

    public static bool operator ==(FTree<T>? a, FTree<T>? b) => a.Equals(b);

    public static bool operator !=(FTree<T>? a, FTree<T>? b) => !(a == b);

    public override string ToString() => IsEmpty == false ? $"{nameof(Value)}={Value}" : "Empty";
}
