using System.Security.Cryptography;

namespace AlvaFen.Core.Media;

/// <summary>
/// SHA-256 checksums of source files, as lowercase hex.
/// </summary>
public static class SourceFileChecksum
{
    /// <summary>
    /// The trimmed, lower-cased value when it is 64 hex digits; anything else gives null.
    /// </summary>
    public static string? Normalize(string? value)
    {
        string? trimmed = value?.Trim();
        return trimmed is { Length: 64 } && trimmed.All(char.IsAsciiHexDigit) ? trimmed.ToLowerInvariant() : null;
    }

    public static async Task<string> ComputeSha256Async(string path, CancellationToken cancellationToken = default)
    {
        await using var stream = File.OpenRead(path);
        return Convert.ToHexString(await SHA256.HashDataAsync(stream, cancellationToken)).ToLowerInvariant();
    }
}

/// <summary>
/// Saves a source file's checksum so later plans need not hash the file again.
/// </summary>
public interface IMediaSourceChecksumWriter
{
    Task SaveChecksumAsync(
        Guid tenantId,
        Guid storageSourceId,
        Guid mediaAssetId,
        string checksum,
        CancellationToken cancellationToken = default);
}
