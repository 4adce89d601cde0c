namespace AlvaFen.Core.Media;

public static class MediaFileIdentity
{
    /// <summary>
    /// Trims the value, turns every '\' into '/' and drops leading and trailing '/', so
    /// " \Photos\2024\a.jpg" and "Photos/2024/a.jpg" give the same string.
    /// </summary>
    public static string NormalizeFileUri(string value) =>
        value.Trim().Replace('\\', '/').Trim('/');
}

public static class MediaPath
{
    /// <summary>
    /// The forms a file URI may be stored under: the trimmed value, its normalized form and the
    /// normalized form with '\' separators, without repeats.
    /// </summary>
    public static IReadOnlyList<string> FileUriLookupCandidates(string value)
    {
        string normalized = MediaFileIdentity.NormalizeFileUri(value);
        return new[] { value.Trim(), normalized, normalized.Replace('/', '\\') }.Distinct().ToList();
    }
}
