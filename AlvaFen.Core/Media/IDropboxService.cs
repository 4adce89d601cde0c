/*
 * Contract for Dropbox media storage. It reports whether it is configured, connects to obtain a
 * folder, lists a folder's contents or subfolders, finds a parent folder or a named file, fetches
 * thumbnails, caches downloads, creates folders, uploads files and deletes items. Folders pass as
 * DropboxFolder values, while media content is addressed by CloudMediaReference.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace AlvaFen.Core.Media;

public interface IDropboxService
{
    /// <summary>
    /// IsConfigured is synchronous, so it can be checked before any asynchronous call.
    /// </summary>
    bool IsConfigured { get; }

    Task<DropboxFolder> ConnectAsync(CancellationToken cancellationToken = default);

    Task<DropboxFolderContents> ListFolderAsync(
        DropboxFolder folder,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<DropboxFolder>> ListFoldersAsync(
        DropboxFolder folder,
        CancellationToken cancellationToken = default);

    Task<DropboxFolder> GetParentFolderAsync(
        DropboxFolder folder,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// May return null, as the return type allows.
    /// </summary>
    Task<MediaFileDescriptor?> FindFileAsync(
        DropboxFolder folder,
        string fileName,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns raw thumbnail bytes, or null, as the return type allows.
    /// </summary>
    Task<byte[]?> GetThumbnailContentAsync(
        CloudMediaReference reference,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a string or null. forceRefresh comes after the cancellation token, so a caller
    /// setting it must either pass a token positionally or name the argument.
    /// </summary>
    Task<string?> DownloadMediaToCacheAsync(
        CloudMediaReference reference,
        string fileName,
        CancellationToken cancellationToken = default,
        bool forceRefresh = false);

    Task<DropboxFolder> CreateFolderAsync(
        DropboxFolder parentFolder,
        string folderName,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The optional captureTimestamp comes before the token, so a caller passing only a token must
    /// name it.
    /// </summary>
    Task<MediaFileDescriptor> UploadFileAsync(
        DropboxFolder folder,
        string fileName,
        string localFilePath,
        string mimeType,
        DateTimeOffset? captureTimestamp = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes exactly the same parameters as UploadFileAsync, so swapping one call for the other
    /// needs no argument changes.
    /// </summary>
    Task<MediaFileDescriptor> UploadOrReplaceFileAsync(
        DropboxFolder folder,
        string fileName,
        string localFilePath,
        string mimeType,
        DateTimeOffset? captureTimestamp = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The item to delete is passed as a DropboxFolder.
    /// </summary>
    Task DeleteItemAsync(
        DropboxFolder item,
        CancellationToken cancellationToken = default);
}
