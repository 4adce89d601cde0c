// Stand-in for the OneDrive, Google Drive or Dropbox folder that the shipped program publishes the
// Render Library to, which can't be had here: a local folder plays it.
using System.Security.Cryptography;
using AlvaFen.Core.Media;
using AlvaFen.Core.RenderLibrary;

namespace AlvaFen.Stubs;

/// <summary>
/// Publishes Render Library outputs into a local root folder, by their '/'-separated relative path.
/// </summary>
public sealed class LocalFolderPublishDestination(string root, MediaSourceType sourceType) : IRenderLibraryPublishDestination
{
    private readonly string _root = Path.GetFullPath(root);

    public MediaSourceType SourceType { get; } = sourceType;

    public string BaseUri => new Uri(_root).AbsoluteUri;

    public Task<bool> OutputExistsAsync(string relativePath, CancellationToken cancellationToken = default) =>
        Task.FromResult(File.Exists(FullPath(relativePath)));

    public async Task<byte[]?> ReadOutputAsync(
        string relativePath,
        string checksumSha256,
        CancellationToken cancellationToken = default)
    {
        string path = FullPath(relativePath);
        if (!File.Exists(path))
            return null;
        byte[] bytes = await File.ReadAllBytesAsync(path, cancellationToken);
        return Convert.ToHexString(SHA256.HashData(bytes)).Equals(checksumSha256, StringComparison.OrdinalIgnoreCase)
            ? bytes
            : null;
    }

    public Task PublishAsync(
        string relativePath,
        string localFilePath,
        DateTimeOffset? captureTimestamp,
        CancellationToken cancellationToken = default)
    {
        string path = FullPath(relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.Copy(localFilePath, path, overwrite: true);
        if (captureTimestamp is { } captured)
            File.SetLastWriteTimeUtc(path, captured.UtcDateTime);
        return Task.CompletedTask;
    }

    private string FullPath(string relativePath) => Path.Combine(_root, relativePath);
}
