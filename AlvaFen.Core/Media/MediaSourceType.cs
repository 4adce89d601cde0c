namespace AlvaFen.Core.Media;

/// <summary>
/// Cloud storage providers, in the order of RenderLibrarySnapshotProvider.
/// </summary>
public enum MediaSourceType
{
    OneDrive = 0,
    GoogleDrive = 1,
    Dropbox = 2,
}

/// <summary>
/// Where a media file's capture timestamp came from.
/// </summary>
public enum TimestampProvenance
{
    Manual = 0,
}
