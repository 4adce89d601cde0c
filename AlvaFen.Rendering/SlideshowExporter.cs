/*
 * Renders a list of slideshow items through a TeltemexSkiaRenderer into a newly created folder,
 * one file per item. Export checks the parent folder and the folder name, requires at least one
 * item, and requires output names that are unique ignoring case. It then creates the folder and
 * renders items in order, stamping each file with its capture time when one is given. Cancellation
 * is checked before each item, and files already written stay in the folder if a later item fails
 * or is cancelled.
 */
using AlvaFen.Core;

namespace AlvaFen.Rendering;

public sealed record SlideshowExportResult(
    string OutputDirectory,
    IReadOnlyList<string> OutputFiles);

/// <summary>
/// Writes a set of rendered stills to a new folder.
/// </summary>
public sealed class SlideshowExporter
{
    private readonly TeltemexSkiaRenderer _renderer;

    public SlideshowExporter(TeltemexSkiaRenderer renderer) => _renderer = renderer;

    public SlideshowExportResult Export(
        string parentDirectory,
        string slideshowName,
        IReadOnlyList<SlideshowRenderItem> items,
        CancellationToken cancellationToken = default,
        Action<int>? itemCompleted = null)
    {
        if (string.IsNullOrWhiteSpace(parentDirectory) || !Directory.Exists(parentDirectory))
            throw new DirectoryNotFoundException("The selected slideshow folder is unavailable.");
        // The trimmed name is both validated and used, so " Trip " creates a folder named Trip.
        string trimmedName = slideshowName.Trim();
        if (!IsValidFolderName(trimmedName))
            throw new ArgumentException("Enter a valid slideshow name.", nameof(slideshowName));
        if (items.Count == 0)
            throw new InvalidOperationException(
                "Preview at least one slideshow image before creating the slideshow.");

        // Names that differ only in case, such as A.jpg and a.JPG, count as duplicates.
        string? duplicate = items
            .GroupBy(item => item.OutputFileName, StringComparer.OrdinalIgnoreCase)
            .FirstOrDefault(group => group.Count() > 1)?.Key;
        if (duplicate is not null)
            throw new InvalidOperationException(
                $"More than one slideshow image would be named {duplicate}.");

        string outputDirectory = Path.Combine(parentDirectory, trimmedName);
        // Directory.CreateDirectory succeeds silently on an existing folder, so this check is what
        // guarantees a new one; a file of that name also blocks export.
        if (Directory.Exists(outputDirectory) || File.Exists(outputDirectory))
            throw new IOException("A file or folder with that slideshow name already exists.");

        Directory.CreateDirectory(outputDirectory);
        var outputFiles = new List<string>(items.Count);
        foreach (SlideshowRenderItem item in items)
        {
            // Checked before each item, so a cancellation stops before the next file and leaves
            // earlier ones in place.
            cancellationToken.ThrowIfCancellationRequested();
            string outputPath = Path.Combine(outputDirectory, item.OutputFileName);
            RenderItem(item, outputPath);
            // Runs after rendering, so the capture time replaces the times set by writing.
            ApplyCaptureTimestamp(outputPath, item.CaptureTimestamp);
            outputFiles.Add(outputPath);
            // Reports the number of finished files, for example 3 after the third.
            itemCompleted?.Invoke(outputFiles.Count);
        }
        return new SlideshowExportResult(outputDirectory, outputFiles);
    }

    private void RenderItem(SlideshowRenderItem item, string outputPath)
    {
        _renderer.RenderToFile(item.CreateRequest(), outputPath);
    }

    /// <summary>
    /// Rejects ".", "..", names ending in a dot or space, invalid file-name characters and either
    /// separator; the value is trimmed first, so leading or trailing spaces alone do not fail it.
    /// </summary>
    public static bool IsValidFolderName(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return false;
        string name = value.Trim();
        return name != "." && name != ".." && !name.EndsWith('.') &&
            !name.EndsWith(' ') && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
            !name.Contains(Path.DirectorySeparatorChar) &&
            !name.Contains(Path.AltDirectorySeparatorChar);
    }

    private static void ApplyCaptureTimestamp(
        string outputPath,
        DateTimeOffset? captureTimestamp)
    {
        // Without a capture time, the file keeps the times set when it was written.
        if (captureTimestamp is null)
            return;
        DateTime utcTimestamp = captureTimestamp.Value.UtcDateTime;
        File.SetCreationTimeUtc(outputPath, utcTimestamp);
        File.SetLastWriteTimeUtc(outputPath, utcTimestamp);
    }
}
