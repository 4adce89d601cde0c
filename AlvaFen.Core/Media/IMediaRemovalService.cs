namespace AlvaFen.Core.Media;

/// <summary>
/// Removes application-imported media from all known authoritative copies.
/// The default request performs a complete removal; callers may choose a
/// database-only purge to remove all references while preserving files.
/// </summary>
public interface IMediaRemovalService
{
    Task<MediaRemovalResult> RemoveImportedMediaAsync(
        MediaRemovalRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Default implementation ignores confirmDatabaseOnly and forwards to the progress overload, so
    /// the confirmation callback has no effect unless an implementation overrides this member.
    /// </summary>
    public Task<MediaRemovalResult> RemoveImportedMediaAsync(
        MediaRemovalRequest request,
        IProgress<MediaRemovalProgress> progress,
        ConfirmDatabaseOnlyRemoval confirmDatabaseOnly,
        CancellationToken cancellationToken = default)
        => RemoveImportedMediaAsync(request, progress, cancellationToken);

    /// <summary>
    /// Default implementation drops progress and forwards to the base overload, so no progress is
    /// reported unless an implementation overrides this member.
    /// </summary>
    public Task<MediaRemovalResult> RemoveImportedMediaAsync(
        MediaRemovalRequest request,
        IProgress<MediaRemovalProgress> progress,
        CancellationToken cancellationToken = default)
        => RemoveImportedMediaAsync(request, cancellationToken);
}

/// <summary>
/// Import status of a media file, identified by its physical file path.
/// </summary>
public sealed record ImportedMediaStatus(
    string FileUri,
    Guid MediaAssetId,
    DateTimeOffset? CaptureTimestamp);

/// <summary>
/// Ambiguous file URIs are listed separately from the resolved statuses.
/// </summary>
public sealed record ImportedMediaStatusBatch(
    IReadOnlyDictionary<string, ImportedMediaStatus> Statuses,
    IReadOnlySet<string> AmbiguousFileUris)
{
    /// <summary>
    /// Shared instance; lookups in both collections ignore case when matching file URIs.
    /// </summary>
    public static ImportedMediaStatusBatch Empty { get; } = new(
        new Dictionary<string, ImportedMediaStatus>(StringComparer.OrdinalIgnoreCase),
        new HashSet<string>(StringComparer.OrdinalIgnoreCase));
}
