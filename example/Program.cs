using System.Text.Json;
using FunctionalProgramming;
using static FunctionalProgramming.Prelude;

// An immutable list from a collection expression, queried with LINQ query syntax.
FList<int> numbers = [1, 2, 3, 4, 5];
FList<string> pairs = from n in numbers where n % 2 == 1 from s in (FList<string>)["a", "b"] select $"{n}{s}";
Console.WriteLine($"pairs: {string.Join(", ", pairs)}");

// The list as JSON, with the converter registered in the serializer options.
var options = new JsonSerializerOptions();
options.Converters.Add(new FListJsonConverterFactory());
var json = JsonSerializer.Serialize(numbers, options);
var back = JsonSerializer.Deserialize<FList<int>>(json, options)!;
Console.WriteLine($"json: {json}, read back equal: {back == numbers}");

// Option: a lookup that may find nothing.
var ages = new Dictionary<string, int> { ["ann"] = 31 };
foreach (var name in new[] { "ann", "bob" })
{
    var text = ages.GetValueOrNone(name).Map(age => $"{age + 1} next year").GetOrElse("unknown");
    Console.WriteLine($"{name}: {text}");
}

// Result: parsing that may fail, chained without exceptions.
foreach (var input in new[] { "21", "twenty" })
{
    var result = TryCatch(() => int.Parse(input)).Map(n => n * 2);
    Console.WriteLine(result.Match(n => $"{input} doubled: {n}", error => $"{input} failed: {error.Message}"));
}
