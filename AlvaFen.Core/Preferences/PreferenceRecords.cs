using AlvaFen.Core.Media;

namespace AlvaFen.Core.Preferences;

/// <summary>
/// Saved per user by the preferences store's implementer; this library reads none of its members.
/// </summary>
public sealed record OneDriveLocalSourcePreference;

public enum GalleryThumbnailSize
{
    Medium = 0,
}

/// <summary>
/// Identifies a Render Library target by its storage provider and base URI.
/// </summary>
public sealed record RenderLibraryTargetPreference(MediaSourceType SourceType, string BaseUri);

/// <summary>
/// A local mirror of the Render Library, kept for the target it was saved with.
/// </summary>
public sealed record RenderLibraryLocalMirrorPreference(RenderLibraryTargetPreference Target)
{
    /// <summary>
    /// True only for the same target; null never matches.
    /// </summary>
    public bool Matches(RenderLibraryTargetPreference? target) => Target == target;
}
