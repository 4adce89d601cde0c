namespace AlvaFen.Core.RenderLibrary;

/// <summary>
/// One output format of the Render Library: a key, the canvas size and the file extension.
/// </summary>
public sealed record RenderLibraryProfile(string Key, int Width, int Height, string FileExtension);

public sealed record RenderLibraryContextValue(Guid Id, string DisplayName);

/// <summary>
/// One source image to publish, with the context shown on its render. A null checksum means the
/// source file at SourcePath is hashed when planning.
/// </summary>
public sealed record RenderLibraryPublishMedia(
    Guid MediaAssetId,
    Guid SourceStorageSourceId,
    string SourceFileName,
    string SourcePath,
    string SourceFileUri,
    string? SourceRelativeFolder,
    DateTimeOffset? CaptureTimestamp,
    IReadOnlyList<RenderLibraryContextValue> Locations,
    IReadOnlyList<RenderLibraryContextValue> Events,
    IReadOnlyList<RenderLibraryContextValue> People,
    IReadOnlyList<RenderLibraryContextValue> Tags,
    Guid? MapVisualAssetId,
    byte[]? MapImageBytes,
    string? SourceChecksumSha256);

public enum RenderLibraryStoredStatus
{
    Available = 0,
    Failed = 1,
}

public enum RenderLibraryPlanStatus
{
    Missing = 0,
    Stale = 1,
    Failed = 2,
    UpToDate = 3,
}

/// <summary>
/// The stored render state of one media asset and profile.
/// </summary>
public sealed record RenderLibraryRecord(
    Guid TenantId,
    Guid MediaAssetId,
    RenderLibraryProfile Profile,
    string RenderInputHash,
    string RenderEngineVersion,
    RenderLibraryStoredStatus Status,
    Guid? OutputMediaFileInstanceId = null,
    string? OutputChecksumSha256 = null,
    DateTimeOffset? GeneratedAtUtc = null,
    string? Error = null,
    Guid? MediaRenderId = null,
    Guid? DisplayTemplateId = null);

/// <summary>
/// The storage source of a Render Library target.
/// </summary>
public sealed record RenderLibraryOutputTarget(Guid StorageSourceId);

/// <summary>
/// A published output file; MediaFileInstanceId is the existing output's id, null for a new one.
/// </summary>
public sealed record RenderLibraryOutput(
    Guid TenantId,
    Guid MediaAssetId,
    Guid StorageSourceId,
    string RelativePath,
    string FileName,
    string ChecksumSha256,
    long SizeBytes,
    int Width,
    int Height,
    DateTimeOffset GeneratedAtUtc,
    Guid? MediaFileInstanceId);

public sealed record RenderLibraryOutputReference(string RelativePath, string ChecksumSha256);

public sealed record RenderLibraryMapInput(Guid VisualAssetId, string ChecksumSha256);
