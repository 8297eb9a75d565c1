/*
 * String checks for emptiness, email shape and ISBN checksums, and a helper that reads a leading
 * integer from any value.
 */
using System.Text.RegularExpressions;

namespace Utils;

public static class StringExtensions
{
    static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    /// <summary>
    /// Whitespace-only text counts as empty, as does null.
    /// </summary>
    public static bool IsEmpty(this string? self) => string.IsNullOrWhiteSpace(self);

    public static bool IsEmail(this string? self) => self != null && EmailRegex.IsMatch(self);

    public static bool IsISBN(this string? self)
    {
        var s = self?.ToUpperInvariant() ?? "";
        // ISBN-10 digits weigh 10 down to 1, with X as 10, and the sum must divide by 11:
        // "0306406152" sums to 132, which is 11 × 12.
        if (s.Length == 10 && s.Take(9).All(char.IsDigit) && (char.IsDigit(s[9]) || s[9] == 'X'))
            return s.Select((c, i) => (c == 'X' ? 10 : c - '0') * (10 - i)).Sum() % 11 == 0;
        // ISBN-13 digits weigh 1 and 3 in turn and the sum must divide by 10: "9780306406157" sums
        // to 100. Only the prefixes 978, 979 and 290 are accepted.
        if (s.Length == 13 && s.All(char.IsDigit) && (s.StartsWith("978") || s.StartsWith("979") || s.StartsWith("290")))
            return s.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10 == 0;
        return false;
    }

    public static bool TryExtractInt(this object? self, out int value)
    {
        // Reads the digits after leading whitespace: "12 books" gives 12; "-5", "" and null give
        // false, as does a number too big for int.
        var digits = new string((self?.ToString() ?? "").TrimStart().TakeWhile(char.IsDigit).ToArray());
        return int.TryParse(digits, out value);
    }

    public static void TryInvoke<T>(this Action<T>? self, T value) => self?.Invoke(value);
}
