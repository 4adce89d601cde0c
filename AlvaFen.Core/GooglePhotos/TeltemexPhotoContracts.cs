/*
 * Two photo contracts with required tokens. The first authorizes access to a library, with write
 * and remove flags, and returns a Guid. The second is a working-copy store that connects to a
 * folder, ensures a named subfolder, finds or uploads a named file, checks a file against a
 * checksum string, and deletes a file. EnsureFolder, Find and Upload may return null.
 */
namespace AlvaFen.Core.GooglePhotos;

public interface IPhotoLibraryAccess
{
    Task<Guid> AuthorizeAsync(
        Guid library,
        bool write,
        bool remove,
        CancellationToken token);
}

public interface IPhotoWorkingCopyStore
{
    Task ConnectAsync(PhotoFolder folder, CancellationToken token);

    Task<PhotoFolder?> EnsureFolderAsync(
        PhotoFolder folder,
        string name,
        CancellationToken token);

    Task<PhotoFile?> FindAsync(
        PhotoFolder folder,
        string name,
        CancellationToken token);

    Task<PhotoFile?> UploadAsync(
        PhotoFolder folder,
        string name,
        byte[] bytes,
        CancellationToken token);

    Task<bool> VerifyAsync(
        PhotoFile file,
        string checksum,
        CancellationToken token);

    /// <summary>
    /// Deletion takes a destination folder as well as the file.
    /// </summary>
    Task DeleteAsync(
        PhotoFolder destination,
        PhotoFile file,
        CancellationToken token);
}
