using AlvaFen.Core.Media;

namespace AlvaFen.Core.GooglePhotos;

/// <summary>
/// A folder at a cloud provider; Provider names a MediaSourceType, case ignored.
/// </summary>
public sealed record PhotoFolder(
    string Provider,
    string DriveId,
    string ItemId,
    string Name,
    string Path)
{
    /// <summary>
    /// Throws for a provider that names no MediaSourceType.
    /// </summary>
    public MediaSourceType SourceType =>
        Enum.TryParse(Provider, ignoreCase: true, out MediaSourceType sourceType) && Enum.IsDefined(sourceType)
            ? sourceType
            : throw new InvalidOperationException($"Unknown photo provider '{Provider}'.");
}
