/*
 * Checks FTree<T>, a sorted set stored as a height-balanced binary tree. In-order walks must come
 * out sorted, and adding a duplicate or removing a missing value leaves the tree equal. After each
 * insert or removal, the heights of every node's two subtrees must differ by at most one. The
 * Height and AssertBalanced helpers recurse over Left and Right and count an empty tree as height
 * 0.
 */
namespace FunctionalProgramming.Tests;

public class FTreeTests
{
    /// <summary>
    /// The recursion assumes every non-empty node has non-null Left and Right, with empty trees at
    /// the bottom, so a leaf has height 1.
    /// </summary>
    private static int Height<T>(FTree<T> tree) where T : IComparable<T> =>
        tree.IsEmpty ? 0 : 1 + Math.Max(Height(tree.Left!), Height(tree.Right!));

    private static void AssertBalanced<T>(FTree<T> tree) where T : IComparable<T>
    {
        if (tree.IsEmpty)
        {
            return;
        }
        // The balance rule is checked at this node, then at every node below by recursing into
        // both children.
        Assert.InRange(Height(tree.Left!) - Height(tree.Right!), -1, 1);
        AssertBalanced(tree.Left!);
        AssertBalanced(tree.Right!);
    }

    [Fact]
    public void KeepASortedSet()
    {
        FList<int> sorted = [1, 2, 3, 4, 5];

        var tree = FTree<int>.Empty.Add(4).Add(2).Add(5).Add(1).Add(3);
        var balanced = sorted.ToBalancedFAvlTree();

        Assert.Equal([1, 2, 3, 4, 5], tree.InOrder());
        Assert.Equal(sorted, tree.ToFListIterative());
        Assert.Equal(sorted, ((FList<int>)[5, 3, 1, 4, 2]).ToBalancedFAvlTreeIterative().InOrder());
        // Built from the sorted [1..5], the balanced tree takes the middle element 3 as its root.
        Assert.Equal(3, balanced.Value);
        Assert.True(balanced.Equals(FList.CreateRange(sorted).ToBalancedFAvlTree()));
        Assert.Equal([1, 2, 4, 5], tree.Remove(3).InOrder());
        // Adding a value already present changes nothing, so the result is structurally equal to
        // the original.
        Assert.True(tree.Add(3).Equals(tree));
        Assert.True(tree.Remove(9).Equals(tree));
        // Removing from an empty tree returns the shared Empty instance.
        Assert.Same(FTree<int>.Empty, FTree<int>.Empty.Remove(1));
    }

    /// <summary>
    /// Ascending and descending inputs would turn an unbalanced search tree into a chain, and the
    /// two mixed orders zigzag, so each shape must be rebalanced as it grows.
    /// </summary>
    [Theory]
    [InlineData(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 })]
    [InlineData(new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 })]
    [InlineData(new[] { 30, 10, 20, 5, 4, 25, 27, 26 })]
    [InlineData(new[] { 10, 30, 20, 35, 36, 15, 13, 14 })]
    public void InsertsKeepTheTreeBalanced(int[] values)
    {
        var tree = FList.CreateRange(values).ToBalancedFAvlTreeIterative();

        AssertBalanced(tree);
        Assert.Equal(values.Order(), tree.InOrder());
    }

    [Fact]
    public void RemovalsKeepTheTreeBalanced()
    {
        var tree = FList.CreateRange(Enumerable.Range(1, 15)).ToBalancedFAvlTree();

        var withoutRoot = tree.Remove(8);
        // Built from 1..15, the tree has 8 at its root. Once 8 is removed, 9, the next value in
        // order, takes its place.
        Assert.Equal(9, withoutRoot.Value);
        AssertBalanced(withoutRoot);

        var shrunk = tree;
        foreach (var value in new[] { 1, 3, 2, 5, 7, 6 })
        {
            shrunk = shrunk.Remove(value);
            AssertBalanced(shrunk);
        }
        Assert.Equal([4, 8, 9, 10, 11, 12, 13, 14, 15], shrunk.InOrder());
    }

    [Fact]
    public void EqualityIsStructural()
    {
        // Adding 2 then 1 gives root 2 with left child 1, while adding 1 then 2 gives root 1 with
        // right child 2. The contents match but the shapes differ, so Equals compares structure
        // and not just elements.
        var leftLeaning = FTree<int>.Empty.Add(2).Add(1);
        var rightLeaning = FTree<int>.Empty.Add(1).Add(2);

        Assert.Equal(leftLeaning.InOrder(), rightLeaning.InOrder());
        Assert.False(leftLeaning.Equals(rightLeaning));
        Assert.True(leftLeaning == FTree<int>.Empty.Add(2).Add(1));
        Assert.False(leftLeaning.Equals(FTree<int>.Empty));
    }
}
