namespace AlvaFen.Core.Media;

/// <summary>
/// Represents a Google identity authenticated through a Drive file's permission.
/// </summary>
/// <param name="PermissionId">Google Drive permission identifier.</param>
/// <param name="EmailAddress">Google account email address when exposed.</param>
/// <param name="DisplayName">Google account display name when exposed.</param>
public sealed record GoogleDriveAccountIdentity(
    string PermissionId,
    string EmailAddress,
    string DisplayName);

/// <summary>
/// Abstraction for the only Google Photos operations supported by this application.
/// </summary>
public interface IGooglePhotosService
{
    /// <summary>
    /// Callers can check this before attempting any Google Photos operation.
    /// </summary>
    bool IsConfigured { get; }

    Task ConnectAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// The returned session carries the picker URI plus the poll interval and timeout that callers
    /// use when polling GetPickerSessionAsync.
    /// </summary>
    Task<GooglePhotosPickerSession> CreatePickerSessionAsync(CancellationToken cancellationToken = default);

    Task<GooglePhotosPickerSession> GetPickerSessionAsync(
        string sessionId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Lists the media picked in the given session, returned as descriptors.
    /// </summary>
    Task<IReadOnlyList<MediaFileDescriptor>> ListPickedMediaAsync(
        string sessionId,
        CancellationToken cancellationToken = default);

    Task DeletePickerSessionAsync(string sessionId, CancellationToken cancellationToken = default);

    Task<byte[]> GetThumbnailContentAsync(
        CloudMediaReference reference,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a string for the cached copy; forceRefresh comes after the cancellation token, so
    /// callers must name it or pass a token positionally.
    /// </summary>
    Task<string> DownloadMediaToCacheAsync(
        CloudMediaReference reference,
        string fileName,
        CancellationToken cancellationToken = default,
        bool forceRefresh = false);

    Task<GooglePhotosAlbum> CreateAlbumAsync(
        string title,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Uploads a local file into the given album and returns the descriptor built for the uploaded
    /// item.
    /// </summary>
    Task<MediaFileDescriptor> UploadFileAsync(
        GooglePhotosAlbum album,
        string fileName,
        string localFilePath,
        string mimeType,
        CancellationToken cancellationToken = default);

    /// <summary>
    ///     Returns the public OAuth client identifier of the Google Photos client.
    ///     Empty unless an implementation provides one.
    /// </summary>
    public string OauthClientId => string.Empty;

    /// <summary>
    /// Default implementation always throws NotSupportedException, so callers must handle it unless
    /// an implementation overrides this member.
    /// </summary>
    public Task<byte[]> ReadForImportAsync(CloudMediaReference reference, CancellationToken token)
        => throw new NotSupportedException();
}

/// <summary>
/// Represents an asynchronous Google Photos Picker session.
/// </summary>
public sealed record GooglePhotosPickerSession(
    string Id,
    string PickerUri,
    bool MediaItemsSet,
    TimeSpan PollInterval,
    TimeSpan Timeout);

/// <summary>
/// Represents an app-created Google Photos library album.
/// </summary>
public sealed record GooglePhotosAlbum(
    string Id,
    string Title,
    string? ProductUrl = null);
