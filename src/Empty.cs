namespace FunctionalProgramming;

/// <summary>
/// Используется для создания пустых структур данных с неявным преобразованием в них.
/// Еще можно использовать описательное обозначение пустых структур для лучшей читаемости кода.
/// </summary>
public readonly struct Empty
{
    /// <summary>
    /// Only the default value exists, so every Empty is the same; it exists to convert implicitly
    /// into an empty FList.
    /// </summary>
    public static Empty Instance { get; }
}
