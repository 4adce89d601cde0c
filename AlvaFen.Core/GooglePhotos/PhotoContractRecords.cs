namespace AlvaFen.Core.GooglePhotos;

/// <summary>
/// Result type of ICleanPhotoEncoder. Its implementer fills in the members; this library reads
/// none of them.
/// </summary>
public sealed record CleanPhoto;
