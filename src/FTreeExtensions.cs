/*
 * Converts between FList and FTree in three ways. One builder inserts the list's items one at a
 * time through FTree.Add. Another builds a height-balanced tree directly by recursive splitting.
 * The third reads a tree back into a list by in-order traversal. The splitting builder passes the
 * unconsumed rest of the list through each recursive call instead of indexing, so each element is
 * read once.
 */
namespace FunctionalProgramming;

internal static class FTreeExtensions
{
    // Iterative method to convert FList to a balanced FAvlTree
    public static FTree<T> ToBalancedFAvlTreeIterative<T>(this FList<T> list) where T : IComparable<T>
    {
        FTree<T> tree = FTree<T>.Empty;

        FList<T> current = list;
        while (!current.IsEmpty)
        {
            tree = tree.Add(current.Head);
            current = current.Tail;
        }

        return tree;
    }

    // Iterative method to convert FTree to FList
    public static FList<T> ToFListIterative<T>(this FTree<T> tree) where T : IComparable<T>
    {
        if (tree.IsEmpty)
        {
            return FList<T>.Empty;
        }

        Stack<FTree<T>> stack = new Stack<FTree<T>>();
        FList<T> result = FList<T>.Empty;
        FTree<T> current = tree;

        // An explicit stack replaces recursion: descend left pushing each node, pop the nearest
        // unvisited ancestor, emit its value, then continue in its right subtree.
        while (stack.Count > 0 || !current.IsEmpty)
        {
            while (!current.IsEmpty)
            {
                stack.Push(current);
                current = current.Left;
            }

            current = stack.Pop();
            result = result.Cons(current.Value);
            current = current.Right;
        }

        // Walks result from head to tail and conses each element onto a fresh list, which restores
        // traversal order when Cons adds at the front.
        FList<T> reversedResult = FList<T>.Empty;
        for (FList<T> node = result; !node.IsEmpty; node = node.Tail)
        {
            reversedResult = reversedResult.Cons(node.Head);
        }
        return reversedResult;
    }

	public static FTree<T> ToBalancedFAvlTree<T>(this FList<T> list) where T : IComparable<T>
    {
        return Build(list, list.Count()).Item1;
    }

    /// <summary>
    /// Takes the first n items of list as a tree and returns the untouched rest. For n = 5, m = 2
    /// items go left, the third item becomes the root and 5 - 2 - 1 = 2 go right, so subtree sizes
    /// differ by at most one. The tree is ordered only if the list was sorted.
    /// </summary>
    private static (FTree<T>, FList<T>) Build<T>(FList<T> list, int n) where T : IComparable<T>
    {
        if (n == 0)
        {
            return (FTree<T>.Empty, list);
        }
        else
        {
            int m = n / 2;
            var (leftTree, remainingAfterLeft) = Build(list, m);
            T value = remainingAfterLeft.Head;
            var (rightTree, remainingAfterRight) = Build(remainingAfterLeft.Tail, n - m - 1);
            return (new FTree<T>(value, leftTree, rightTree), remainingAfterRight);
        }
    }
}
