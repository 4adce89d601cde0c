/*
 * Builds JPEG file names in two ways: DefaultFor derives one from the source file's base name and
 * the canvas size key, and NormalizeJpeg cleans a typed name by replacing invalid or control
 * characters with underscores.
 */
namespace AlvaFen.Rendering;

/// <summary>Builds sanitized JPEG file names.</summary>
public static class RenderFileName
{
    public static string DefaultFor(string sourceFileName, RenderCanvasSize canvasSize)
    {
        string baseName = Path.GetFileNameWithoutExtension(sourceFileName).Trim();
        if (string.IsNullOrWhiteSpace(baseName)) baseName = "teltemex-render";

        // Any key not starting with "wide-" counts as tall, so key "wide-1200" with "photo.png"
        // gives "photo_wide_1200.jpg".
        string orientation = canvasSize.Key.StartsWith("wide-", StringComparison.Ordinal) ? "wide" : "tall";
        string dimension = canvasSize.Key.Split('-').Last();
        return $"{baseName}_{orientation}_{dimension}.jpg";
    }

    public static string? NormalizeJpeg(string value)
    {
        string baseName = Path.GetFileNameWithoutExtension(value.Trim());
        HashSet<char> invalid = Path.GetInvalidFileNameChars().ToHashSet();
        string safeName = new(baseName.Select(character =>
            invalid.Contains(character) || char.IsControl(character) ? '_' : character).ToArray());
        // Trailing dots and spaces are stripped; a name left empty yields null rather than ".jpg".
        safeName = safeName.Trim().TrimEnd('.', ' ');
        return string.IsNullOrWhiteSpace(safeName) ? null : safeName + ".jpg";
    }
}
