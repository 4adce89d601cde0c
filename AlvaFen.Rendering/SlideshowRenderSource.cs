/*
 * Describes one slideshow source file by media id, name, full path and optional capture time.
 */
namespace AlvaFen.Rendering;

public sealed record SlideshowRenderSource(
    Guid MediaAssetId,
    string FileName,
    string FullPath,
    DateTimeOffset? CaptureTimestamp);
