/*
 * Records describing a photo copy operation: the photo's origin, its destination folder, and the
 * working copies saved for it. PhotoOperation ties these together and turns its current copy into
 * a MediaFileDescriptor.
 */
namespace AlvaFen.Core.GooglePhotos;

using AlvaFen.Core.Media;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

public sealed record PhotoFile(
    string Provider,
    string DriveId,
    string ItemId,
    string ParentItemId,
    string Name,
    string Path,
    long SizeBytes)
{
    /// <summary>
    /// JsonIgnore keeps this computed value out of serialized JSON. A PhotoFolder is built from the
    /// file's fields only to read its SourceType, and a null DriveId becomes an empty string.
    /// </summary>
    [JsonIgnore]
    public CloudMediaReference Reference =>
        new(new PhotoFolder(Provider, DriveId, ParentItemId, Name, Path).SourceType,
            DriveId ?? "", ItemId, ParentItemId);
}

public sealed record PhotoOrigin(
    string Provider,
    string OauthClientId,
    string MediaId,
    string Filename,
    DateTimeOffset? CaptureTime);

public sealed record PhotoCopy(
    string Checksum,
    string SourceChecksum,
    string Recipe,
    int Width,
    int Height,
    PhotoFile File);

public sealed record PhotoOperation(
    Guid OperationId,
    Guid LibraryId,
    Guid AssetId,
    PhotoOrigin Origin,
    PhotoFolder Destination,
    string State,
    PhotoCopy? Copy,
    IReadOnlyList<PhotoCopy> PriorCopies)
{
    public Guid? LeaseId { get; init; }

    public MediaFileDescriptor Descriptor
    {
        get
        {
            // Only Copy is used; PriorCopies are never consulted as a fallback.
            var copy = Copy ?? throw new InvalidOperationException("The photo has no saved working copy.");
            // The name's length is cut from the end of the path, then trailing slashes are
            // trimmed, so "a/b/c.jpg" with name "c.jpg" gives "a/b".
            var parent = copy.File.Path[..^copy.File.Name.Length].TrimEnd('/');
            // The content type is always "image/jpeg" and the provenance is always Manual.
            return new(Origin.Filename, copy.File.Path, copy.File.Name, parent,
                copy.File.Reference.SourceType, "image/jpeg", copy.File.SizeBytes,
                Origin.CaptureTime, TimestampProvenance.Manual, copy.File.Reference, copy.Checksum);
        }
    }
}

public sealed record PhotoAlbum(Guid AlbumId, string Name)
{
    public override string ToString() => Name;
}
