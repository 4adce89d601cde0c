namespace AlvaFen.Core.Media;

/// <summary>
/// Describes one stored media file: its names and place, its provider and cloud reference, its
/// size, capture time and SHA-256 checksum.
/// </summary>
public sealed record MediaFileDescriptor(
    string DisplayName,
    string FileUri,
    string FileName,
    string Folder,
    MediaSourceType SourceType,
    string MimeType,
    long SizeBytes,
    DateTimeOffset? CaptureTime,
    TimestampProvenance TimestampProvenance,
    CloudMediaReference CloudReference,
    string ChecksumSha256);
