/*
 * Exercises the immutable FList<T> through xUnit facts. The facts cover building a list with
 * collection expressions and AddFirst/AddLast, equality by content, LINQ-style queries and the
 * wider extension surface, clamping in Skip and Take, lookups that return default, sync and async
 * folds, and JSON round trips through FListJsonConverterFactory. Each fact builds its own lists
 * from literals, so no state is shared between them. Every sequence assertion relies on FList<T>
 * enumerating from head to tail.
 */
using System.Text.Json;

namespace FunctionalProgramming.Tests;

public class FListTests
{
    [Fact]
    public void BuildAndGrowAList()
    {
        FList<int> list = [2, 3];
        FList<int> empty = FList.Empty;

        // Each call returns a new list, and AddRangeFirst keeps its items in their given order
        // instead of reversing them: [2, 3] becomes [1, 2, 3], then [1, 2, 3, 4], then [-1, 0, 1,
        // 2, 3, 4], then [-1 … 6].
        var grown = list.AddFirst(1).AddLast(4).AddRangeFirst([-1, 0]).AddRangeLast([5, 6]);

        Assert.Equal([-1, 0, 1, 2, 3, 4, 5, 6], grown);
        // Enumerable.Range(-1, 8) yields -1 through 6, so == matches by content a list built in a
        // different way.
        Assert.True(grown == FList.CreateRange(Enumerable.Range(-1, 8)));
        Assert.True(grown != list);
        Assert.True(empty.IsEmpty);
        // ToString reports only the head element, not the whole list, and an empty list prints
        // Empty.
        Assert.Equal("Head=-1", grown.ToString());
        Assert.Equal("Empty", empty.ToString());

        FList<object> objects = ["b"];
        // The explicit <string> type argument lets string items be added to a list of object; the
        // order stays "a" before "b", then "c", "d" after.
        Assert.Equal(["a", "b", "c", "d"], objects.AddRangeFirst<string>(["a"]).AddRangeLast<string>(["c", "d"]));
        // A null source is rejected up front with ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => FList.CreateRange((IEnumerable<int>)null!));
    }

    [Fact]
    public void ListsCompareByContent()
    {
        FList<int> empty = FList.Empty;

        Assert.True(FList.CreateRange(new List<int> { 1, 2 }) == [1, 2]);
        Assert.Equal(((FList<int>)[1, 2]).GetHashCode(), ((FList<int>)[1, 2]).GetHashCode());
        // Equality is checked in both directions against the empty list, and a shorter prefix
        // never equals a longer list.
        Assert.False(((FList<int>)[0]).Equals(empty));
        Assert.False(empty.Equals((FList<int>)[0]));
        Assert.False(((FList<int>)[1, 2]).Equals((FList<int>)[1, 2, 3]));
        // Equals(null) returns false rather than throwing.
        Assert.False(((FList<int>)[1, 2]).Equals(null));
    }

    [Fact]
#pragma warning disable CS0612, CS0618 // the obsolete members are part of the surface
    public void QueryAList()
    {
        FList<int> list = [1, 2, 1, 3, 4];
        FList<int> empty = FList.Empty;

        // The query expands to nested SelectMany: only 3 and 4 pass the filter, and each is paired
        // with 10 then 100, giving 30, 300, 40, 400.
        FList<int> products = from x in list where x > 2 from y in (FList<int>)[10, 100] select x * y;
        Assert.Equal([30, 300, 40, 400], products);
        Assert.Equal([2, 4, 2, 6, 8], list.Select(x => x * 2));
        Assert.Equal([1, 2, 3, 4], list.Distinct());
        Assert.Equal(["a", "B"], ((FList<string>)["a", "B", "A", "b"]).Distinct(StringComparer.OrdinalIgnoreCase));
        Assert.Equal(5, list.Count());
        Assert.Equal([1, 2, 1, 3, 4, 5], list.Concat([5]));
        // Remove drops only the first 1, while RemoveAll on the next line drops both.
        Assert.Equal([2, 1, 3, 4], list.Remove(1));
        Assert.Equal([2, 3, 4], list.RemoveAll(x => x == 1));
        Assert.Equal([4, 3, 1, 2, 1], list.Reverse());
        Assert.Equal([3, 4], list.Skip(3));
        Assert.Equal([1, 2], list.Take(2));
        Assert.Equal(1, list.First());
        Assert.Equal(3, list.FirstOrDefault(x => x > 2));
        Assert.Equal(4, list.Last());
        Assert.Equal(3, list.LastOrDefault(x => x < 4));
        Assert.True(list.Any(x => x > 3));
        Assert.False(list.All(x => x > 3));
        Assert.True(list.Contains(3));
        // Choose keeps only the Some results, unwrapped: 2 and 4 are even and become 6 and 12.
        Assert.Equal([6, 12], list.Choose(x => x % 2 == 0 ? Prelude.Some(x * 3) : Prelude.None));
        Assert.Equal([1, 2], new[] { 1, 2 }.ToFList());
        Assert.Equal([1, 2, 1, 3, 4], list.ToImmutableArray().AsEnumerable());
        // Add and AddRange put new items at the front: Add(0) on [1] gives [0, 1], and
        // AddRange([5, 6]) keeps 5 before 6, ahead of 1.
        Assert.Equal([7], FList.Empty.Add(7));
        Assert.Equal([0, 1], ((FList<int>)[1]).Add(0));
        Assert.Equal([5, 6, 1], ((FList<int>)[1]).AddRange([5, 6]));
        Assert.Equal(["x", "a"], ((FList<object>)["a"]).AddRangeCovariant<object, string>(["x"]));

        // First and Last throw InvalidOperationException on an empty list instead of returning a
        // default.
        Assert.Throws<InvalidOperationException>(() => empty.First());
        Assert.Throws<InvalidOperationException>(() => empty.Last());
    }
#pragma warning restore CS0612, CS0618

    [Fact]
    public void RemoveTakesOnlyTheFirstMatchAndKeepsAnUnchangedList()
    {
        FList<string> list = ["a", "b", "a"];

        Assert.Equal(["b", "a"], list.Remove("a"));
        Assert.Equal(["a", "a"], list.Remove("b"));
        // When nothing matches, Remove returns the same instance, not a copy.
        Assert.Same(list, list.Remove("z"));
    }

    [Fact]
    public void SkipAndTakeClampTheirCounts()
    {
        FList<int> list = [1, 2, 3];

        // Counts past the length clamp to it, and zero or negative counts do not throw: Skip hands
        // back the list itself, and Take gives an empty list.
        Assert.Empty(list.Skip(5));
        Assert.Same(list, list.Skip(0));
        Assert.Same(list, list.Skip(-1));
        Assert.Equal([1, 2, 3], list.Take(5));
        Assert.Empty(list.Take(0));
        Assert.Empty(list.Take(-1));
    }

    [Fact]
    public void LookupsOnEmptyOrUnmatchedListsGiveDefault()
    {
        FList<string> empty = FList.Empty;
        FList<string> list = ["a", "b"];

        // With a reference element type, empty or unmatched lookups give null rather than
        // throwing.
        Assert.Null(empty.FirstOrDefault());
        Assert.Null(empty.LastOrDefault());
        Assert.Null(list.FirstOrDefault(x => x == "z"));
        Assert.Null(list.LastOrDefault(x => x == "z"));
        Assert.Equal("b", list.LastOrDefault());
        Assert.Equal(0, empty.Count());
        Assert.True(empty.ToImmutableArray().IsEmpty);
    }

    [Fact]
    public async Task FoldAndWalkAList()
    {
        FList<int> list = [1, 2, 3];
        var seen = new List<string>();

        list.ForEach(x => seen.Add($"{x}"));
        list.ForEach((x, i) => seen.Add($"{i}:{x}"));
        await list.ForEach(async x => { await Task.Yield(); seen.Add($"a{x}"); });
        await list.ForEach(async (x, i) => { await Task.Yield(); seen.Add($"a{i}:{x}"); });

        // The expected log shows that every walk visits items from head to tail and that the index
        // overloads count from zero. Each async ForEach is awaited before the next one starts, so
        // the entries do not interleave.
        Assert.Equal(["1", "2", "3", "0:1", "1:2", "2:3", "a1", "a2", "a3", "a0:1", "a1:2", "a2:3"], seen);
        // The fold runs left to right: "0" + 1 + 2 + 3 gives "0123".
        Assert.Equal("0123", list.Aggregate("0", (acc, x) => acc + x));
        Assert.Equal("0123", await list.Aggregate("0", async (acc, x) => { await Task.Yield(); return acc + x; }));
        // The delays make 3 finish first and 1 last, yet the result is folded in list order:
        // inserting 1, 2 and 3 each at index 1 gives x1, x21, x321. Completion order would give
        // x123 instead.
        Assert.Equal("x321", await list.AggregateParallel(
            "x",
            async x => { await Task.Delay(10 * (3 - x)); return $"{x}"; },
            (acc, x) => acc.Insert(1, x)));
        // A null folder is rejected with ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => list.Aggregate(0, (Func<int, int, int>)null!));
    }

    [Fact]
    public void ListsRoundTripThroughJson()
    {
        var options = new JsonSerializerOptions();
        options.Converters.Add(new FListJsonConverterFactory());
        // Nested lists need the factory to handle both levels, and the empty inner list serializes
        // as [].
        FList<FList<string>> list = [["a", "b"], [], ["c"]];

        var json = JsonSerializer.Serialize(list, options);

        Assert.Equal("""[["a","b"],[],["c"]]""", json);
        Assert.Equal(list, JsonSerializer.Deserialize<FList<FList<string>>>(json, options));
        // A JSON object where an array is expected fails with JsonException.
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<FList<int>>("""{"a":1}""", options));
    }
}
