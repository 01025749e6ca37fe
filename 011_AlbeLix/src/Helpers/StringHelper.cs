namespace AlbeLix.Helpers;

using System;
using System.Linq;
using Extensions;
using System.Text;
using System.Text.RegularExpressions;

public static class StringHelper
{
    /// <summary>
    /// Encode the given string to Base64.
    /// </summary>
    public static string? Base64Encode(string plainText) 
    {
        // Null, empty or whitespace input is returned unchanged rather than encoded.
        if (string.IsNullOrWhiteSpace(plainText)) return plainText;
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes);
    }

    /// <summary>
    /// Decode the given string from Base64.
    /// </summary>
    public static string? Base64Decode(string base64EncodedData)
    {
        if (string.IsNullOrWhiteSpace(base64EncodedData)) return base64EncodedData;
        // Throws FormatException when the input is not valid Base64.
        var bytes = System.Convert.FromBase64String(base64EncodedData);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Computes the levenshtein distance between two strings.
    /// </summary>
    /// <param name="s">The first text.</param>
    /// <param name="t">The second text.</param>
    [Obsolete("Use Levenshtein.Distance() instead")]
    public static int ComputeLevenshteinDistance(string s, string t) => Levenshtein.Distance(s, t);

    /// <summary>
    /// Does the string contain mixed chars. E.g "helloыф" or "hello Χ Γ " or  "hello у ыф" returns true
    /// </summary>
    /// <param name="stringToCheck">The string to check.</param>
    public static bool DoesStringContainMixedChars(string? stringToCheck)
    {
        if (string.IsNullOrWhiteSpace(stringToCheck))
        {
            return false;
        }
        // Code from http://www.unicode.org/reports/tr24/tr24-28.html#General_Category_Property
        var latinAndCyrillic = @"\p{IsCyrillic}+\p{IsBasicLatin}+|\p{IsBasicLatin}+\p{IsCyrillic}+";
        var latinAndGreek = @"\p{IsGreek}+\p{IsBasicLatin}+|\p{IsBasicLatin}+\p{IsGreek}+";

        var containsLatinAndCyrillic = Regex.IsMatch(stringToCheck, latinAndCyrillic);
        var containsLatinAndGreek = Regex.IsMatch(stringToCheck, latinAndGreek);

        return containsLatinAndCyrillic || containsLatinAndGreek;
    }

    public static string? RemoveWhiteSpaces(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            // Null stays null, and whitespace-only input becomes an empty string.
            return value?.Trim();
        }

        // https://stackoverflow.com/a/6219863
        return new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
    }

    /// <summary>
    /// Trims the string input.
    /// </summary>
    /// <param name="input">The input.</param>
    public static string? TrimStringInput(string? input)
    {
        // Whitespace-only input becomes null rather than an empty string.
        return string.IsNullOrWhiteSpace(input) ? null : input.Trim();    
    }
}
