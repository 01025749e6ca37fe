namespace AlbeLix.Extensions;

/// <summary>
/// Edit distance between two strings.
/// </summary>
public static class Levenshtein
{
    /// <summary>
    /// Returns the number of single-character insertions, deletions and substitutions that turn <paramref name="s"/> into <paramref name="t"/>.
    /// </summary>
    public static int Distance(string s, string t)
    {
        s ??= string.Empty;
        t ??= string.Empty;
        var previous = new int[t.Length + 1];
        var current = new int[t.Length + 1];
        for (var j = 0; j <= t.Length; j++)
            previous[j] = j;

        for (var i = 1; i <= s.Length; i++)
        {
            current[0] = i;
            for (var j = 1; j <= t.Length; j++)
            {
                var cost = s[i - 1] == t[j - 1] ? 0 : 1;
                current[j] = global::System.Math.Min(global::System.Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
            }

            (previous, current) = (current, previous);
        }

        return previous[t.Length];
    }
}
