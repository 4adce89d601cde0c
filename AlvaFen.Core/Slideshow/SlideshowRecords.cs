namespace AlvaFen.Core.Slideshow;

/// <summary>
/// A media asset as the slideshow catalog stores it; the checksum is null while unknown.
/// </summary>
public sealed record SlideshowMediaCatalogItem(
    Guid MediaAssetId,
    Guid StorageSourceId,
    string FileName,
    string FileUri,
    DateTimeOffset? CaptureTimestamp,
    string? SourceChecksumSha256);

/// <summary>
/// The context items assigned to one media asset.
/// </summary>
public sealed record MediaMetadataIndexItem(
    Guid MediaAssetId,
    IReadOnlyList<Guid> LocationIds,
    IReadOnlyList<Guid> EventIds,
    IReadOnlyList<Guid> PersonIds,
    IReadOnlyList<Guid> TagIds);
