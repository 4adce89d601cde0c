using AlvaFen.Core.Media;

namespace AlvaFen.Core.RenderLibrary;

public interface IRenderLibraryRepository
{
    Task<IReadOnlyList<RenderLibraryRecord>> ListForMediaAsync(
        Guid tenantId,
        IReadOnlyList<Guid> mediaAssetIds,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns the stored record, or null when it was not saved.
    /// </summary>
    Task<RenderLibraryRecord?> UpsertAsync(
        RenderLibraryRecord record,
        CancellationToken cancellationToken = default);
}

public interface IRenderLibraryOutputRepository
{
    Task<RenderLibraryOutputTarget> GetOrCreateTargetAsync(
        Guid tenantId,
        MediaSourceType sourceType,
        string baseUri,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns the output's id.
    /// </summary>
    Task<Guid> UpsertOutputAsync(
        RenderLibraryOutput output,
        CancellationToken cancellationToken = default);
}

/// <summary>
/// The cloud folder that Render Library outputs are published to, by path relative to BaseUri.
/// </summary>
public interface IRenderLibraryPublishDestination
{
    MediaSourceType SourceType { get; }

    string BaseUri { get; }

    Task<bool> OutputExistsAsync(
        string relativePath,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns null when the file is missing or its checksum differs.
    /// </summary>
    Task<byte[]?> ReadOutputAsync(
        string relativePath,
        string checksumSha256,
        CancellationToken cancellationToken = default);

    Task PublishAsync(
        string relativePath,
        string localFilePath,
        DateTimeOffset? captureTimestamp,
        CancellationToken cancellationToken = default);
}
