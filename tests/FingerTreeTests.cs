/*
 * Uses FingerTree<int> as a double-ended queue. It checks AddFirst and AddLast, Concat of two
 * trees, Remove by predicate, and that Count and IsEmpty stay in step. The second fact runs 400
 * random steps from a fixed seed against a List<int> that mirrors every operation. After each step
 * it compares the whole sequence, the count and the emptiness.
 */
namespace FunctionalProgramming.Tests;

public class FingerTreeTests
{
    /// <summary>
    /// Appends values in input order, so the tree enumerates in the same order as the input.
    /// </summary>
    private static FingerTree<int> Last(IEnumerable<int> values) =>
        values.Aggregate(FingerTree<int>.Empty, (tree, value) => tree.AddLast(value));

    [Fact]
    public void UseADeque()
    {
        var last = Last(Enumerable.Range(1, 12));
        // Prepending each value reverses the order, giving 12 down to 1.
        var first = Enumerable.Range(1, 12).Aggregate(FingerTree<int>.Empty, (tree, value) => tree.AddFirst(value));
        var a = FingerTree<int>.Empty.AddLast(1).AddLast(2).AddLast(3);
        var b = FingerTree<int>.Empty.AddLast(4).AddFirst(0).AddLast(5);
        var joined = Last(Enumerable.Range(1, 10)).Concat(Last(Enumerable.Range(11, 10)));

        Assert.Equal(Enumerable.Range(1, 12), last);
        Assert.Equal(12, last.Count);
        Assert.Equal(Enumerable.Range(1, 12).Reverse(), first);
        // a is [1, 2, 3]; b adds 4, then 0 in front, then 5 at the back, so b is [0, 4, 5], and
        // Concat keeps a before b.
        Assert.Equal([1, 2, 3, 0, 4, 5], a.Concat(b));
        Assert.Equal(Enumerable.Range(1, 20), joined);
        Assert.Equal(20, joined.Count);
        // Removing the even values from 1..20 leaves 1, 3, … 19, which is 2i + 1 for i from 0 to
        // 9.
        Assert.Equal(Enumerable.Range(0, 10).Select(i => 2 * i + 1), joined.Remove(x => x % 2 == 0));

        var emptied = a.Remove(x => x > 0);
        Assert.True(emptied.IsEmpty);
        Assert.Equal(0, emptied.Count);
        // Concat with an empty side returns the other tree itself, not a copy.
        Assert.Same(a, a.Concat(FingerTree<int>.Empty));
        Assert.Same(b, emptied.Concat(b));
    }

    [Fact]
    public void MixedStepsMatchAPlainList()
    {
        // The fixed seed makes the step sequence repeatable, so a failing run replays the same
        // way.
        var random = new Random(7);
        var tree = FingerTree<int>.Empty;
        var expected = new List<int>();
        var next = 0;

        for (var step = 0; step < 400; step++)
        {
            // Cases 0–1 prepend, 2–3 append, 4 concatenates a freshly built tree and 5 removes.
            // The counter next makes every inserted value distinct, so any misplaced item shows
            // up.
            switch (random.Next(6))
            {
                case 0:
                case 1:
                    tree = tree.AddFirst(next);
                    expected.Insert(0, next++);
                    break;
                case 2:
                case 3:
                    tree = tree.AddLast(next);
                    expected.Add(next++);
                    break;
                case 4:
                    var values = Enumerable.Range(next, random.Next(12)).ToList();
                    next += values.Count;
                    // Odd values are prepended and even values appended, so 4, 5, 6, 7 builds [7,
                    // 5, 4, 6]. otherOrder produces the same order from the plain list: the odd
                    // values reversed, then the even values in order.
                    var other = values.Aggregate(FingerTree<int>.Empty, (t, v) => v % 2 == 0 ? t.AddLast(v) : t.AddFirst(v));
                    var otherOrder = values.Where(v => v % 2 == 1).Reverse().Concat(values.Where(v => v % 2 == 0)).ToList();
                    // A coin flip picks which side the new tree joins on, so both Concat
                    // directions get tested.
                    if (random.Next(2) == 0)
                    {
                        tree = tree.Concat(other);
                        expected.AddRange(otherOrder);
                    }
                    else
                    {
                        tree = other.Concat(tree);
                        expected.InsertRange(0, otherOrder);
                    }
                    break;
                default:
                    // The divisor is 5 to 11, so each removal drops only a fraction of the values.
                    var divisor = random.Next(5, 12);
                    tree = tree.Remove(x => x % divisor == 0);
                    expected.RemoveAll(x => x % divisor == 0);
                    break;
            }

            Assert.Equal(expected, tree);
            Assert.Equal(expected.Count, tree.Count);
            Assert.Equal(expected.Count == 0, tree.IsEmpty);
        }
    }
}
