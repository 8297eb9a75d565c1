/*
 * Finds ISBN numbers in a frame's detections. Barcode values that pass the ISBN check are taken as
 * they are. Recognised text is split per line into digit chunks, and each chunk is scanned with a
 * sliding window for a valid 13-digit code and then for a valid 10-digit code. The results are
 * lazily concatenated in that order, barcodes first, and duplicates are not removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Widgets.Camera
{
  public static class CameraUtils
  {
    private static string[] Isbn13Prefixes = {"978", "979", "290"};

    /// <summary>
    /// Ten-character input needs nine leading digits and a digit or X last. The digits are weighted
    /// 10 down to 1, with X counting as 10, and the sum must be a multiple of 11; for 0306406152
    /// the sum is 132 = 12 × 11. Thirteen-character input must be all digits and start with a
    /// listed prefix.
    /// </summary>
    private static bool IsISBN(this string self)
    {
      if (self == null) return false;
      if (self.Length == 10)
      {
        if (!self.ToCharArray().Take(9).All(char.IsDigit)) return false;
        var n = 0;
        var digits = self.ToUpper();
        for (var i = 0; i < 10; i++)
        {
          if (digits[i] == 'X') n += 10 * (10 - i);
          else if (char.IsDigit(digits[i])) n += (digits[i] - '0') * (10 - i);
          else return false;
        }
        return 0 == (n % 11);
      }
      else if (self.Length == 13 && Isbn13Prefixes.Any(it => self.StartsWith(it)))
      {
        if (!self.ToCharArray().All(char.IsDigit)) return false;
        var n = self.ToCharArray().Select(it => it - '0').ToArray();
        // Odd positions weigh 3 and even positions weigh 1; for 9780306406157, 22 × 3 + 27 = 93,
        // so the last digit must be (10 − 3) % 10 = 7.
        var x = (new[] {1, 3, 5, 7, 9, 11}).Sum(i => n[i]) * 3 + (new[] {0, 2, 4, 6, 8, 10}).Sum(i => n[i]);
        return n[12] == (10 - x % 10) % 10;
      }
      else
      {
        return false;
      }
    }

    public static string JoinStrings<T>(this IEnumerable<T> self)
    {
      // Each element is converted by string concatenation, so null elements become empty strings.
      return string.Join(string.Empty, self.Select(it => it + string.Empty).ToArray());
    }

    private static bool TryExtractIsbn13(this string source, out string result)
    {
      var digits = (source ?? "").ToCharArray()
        .Where(it => char.IsDigit(it))
        .JoinStrings();
      // The first valid window wins. With fewer than 13 digits the loop never runs and result is
      // null.
      for (var i = 0; i <= digits.Length - 13; i++)
      {
        var word = digits.ToCharArray().Skip(i).Take(13).JoinStrings();
        if (IsISBN(word))
        {
          result = word;
          return true;
        }
      }
      result = null;
      return false;
    }

    private static bool TryExtractIsbn10(this string source, out string result)
    {
      var digits = (source ?? "").ToCharArray()
        .Where(it => char.IsDigit(it) || it == 'x' || it == 'X')
        .JoinStrings();
      for (var i = 0; i <= digits.Length - 10; i++)
      {
        var word = digits.ToCharArray().Skip(i).Take(10).JoinStrings();
        if (IsISBN(word))
        {
          result = word;
          return true;
        }
      }
      result = null;
      return false;
    }

    public static IEnumerable<string> EnumerateChunks(IEnumerable<string> texts)
    {
      var word = new List<char>();
      foreach (var str in texts)
      foreach (var line in str.Split('\n'))
      {
        word.Clear();
        var count = 0;
        foreach (var c in line)
          if (char.IsDigit(c))
          {
            // A digit after more than three non-digits starts a new chunk, so "ISBN 978-4-06 foo
            // 1234" yields 978406 and 1234. Short separators such as hyphens keep a number
            // together.
            if (count > 3 && word.Count > 0)
            {
              yield return string.Join("", word);
              word.Clear();
            }
            word.Add(c);
            count = 0;
          }
          else
          {
            count++;
          }
        if (word.Count > 0) yield return string.Join("", word);
      }
    }

    public static IEnumerable<string> GetIsbnList(this FrameResult frameResult)
    {
      var detection = frameResult?.DetectorResult;
      // A null frame, or a frame without detections, gives an empty sequence.
      if (detection == null) return Enumerable.Empty<string>();
      else return GetIsbnList(detection.Barcodes.Select(it => it.Value), detection.TextBlocks.Select(it => it.Text));
    }

    public static IEnumerable<string> GetIsbnList(IEnumerable<string> barcodes, IEnumerable<string> texts)
    {
      // The text chunks are produced once for each pass, and the all-ones ten-digit string is
      // dropped from the ISBN-10 matches.
      return Enumerable.Empty<string>()
        .Concat(barcodes.Where(it => IsISBN(it)))
        .Concat(EnumerateChunks(texts).Select(it => it.TryExtractIsbn13(out var result) ? result : null).Where(it => it != null))
        .Concat(EnumerateChunks(texts).Select(it => it.TryExtractIsbn10(out var result) ? result : null).Where(it => it != null && it != "1111111111"));
    }
  }
}
