/*
 * Identifies one media item in a cloud drive by its source type, drive and item ids.
 */
namespace AlvaFen.Core.Media;

public sealed record CloudMediaReference(
    MediaSourceType SourceType,
    string DriveId,
    string ItemId,
    string? ParentItemId = null,
    string? WebUrl = null,
    string? ThumbnailUrl = null);
