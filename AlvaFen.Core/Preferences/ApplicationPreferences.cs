/*
 * Defines immutable preference records and the store contract that persists them.
 * ApplicationPreferences keeps optional dictionaries keyed by user or library id, and its lookup
 * helpers return null whenever a dictionary is missing or lacks the key, so callers need no null
 * checks of their own. The store loads a whole snapshot at once but saves or clears a single entry
 * per call. TenantSettingsSnapshot refuses an empty tenant id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace AlvaFen.Core.Preferences;

public sealed record GoogleDriveLocalSourcePreference(
    string AccountPermissionId,
    string LocalRoot,
    DateTimeOffset VerifiedAt);

public sealed record OneDriveSyncRootOption(string AccountName, string LocalRoot)
{
    /// <summary>
    /// For example, account "Personal" with root "D:\Sync" yields "Personal - D:\Sync".
    /// </summary>
    public string DisplayName => $"{AccountName} - {LocalRoot}";

    /// <summary>
    /// Replaces the record's generated member listing, so string conversion yields DisplayName.
    /// </summary>
    public override string ToString() => DisplayName;
}

public sealed record ApplicationPreferences(
    string? SlideshowTargetFolder,
    RenderLibraryTargetPreference? RenderLibraryTarget = null,
    Dictionary<Guid, Guid>? PreferredLibraryIds = null,
    Dictionary<Guid, RenderLibraryLocalMirrorPreference>? RenderLibraryLocalMirrors = null,
    Dictionary<Guid, OneDriveLocalSourcePreference>? OneDriveLocalSources = null,
    Dictionary<Guid, GoogleDriveLocalSourcePreference>? GoogleDriveLocalSources = null,
    GalleryThumbnailSize GalleryThumbnailSize = GalleryThumbnailSize.Medium)
{
    /// <summary>
    /// The cast picks the primary constructor over the record's copy constructor. Every other
    /// member takes its default, so all dictionaries are null and the thumbnail size is Medium.
    /// </summary>
    public static ApplicationPreferences Empty { get; } = new((string?)null);

    /// <summary>
    /// A null dictionary and a missing user both give null, not Guid.Empty.
    /// </summary>
    public Guid? PreferredLibraryIdFor(Guid userId) =>
        PreferredLibraryIds is not null && PreferredLibraryIds.TryGetValue(userId, out var libraryId)
            ? libraryId
            : null;

    /// <summary>
    /// A stored mirror is returned only when its Matches check accepts the given target. Otherwise
    /// the result is null even though an entry exists for the library.
    /// </summary>
    public RenderLibraryLocalMirrorPreference? RenderLibraryLocalMirrorFor(
        Guid libraryId,
        RenderLibraryTargetPreference? target) =>
        RenderLibraryLocalMirrors is not null &&
            RenderLibraryLocalMirrors.TryGetValue(libraryId, out var mirror) &&
            mirror.Matches(target)
                ? mirror
                : null;

    public OneDriveLocalSourcePreference? OneDriveLocalSourceFor(Guid userId) =>
        OneDriveLocalSources is not null && OneDriveLocalSources.TryGetValue(userId, out var source)
            ? source
            : null;

    public GoogleDriveLocalSourcePreference? GoogleDriveLocalSourceFor(Guid userId) =>
        GoogleDriveLocalSources is not null && GoogleDriveLocalSources.TryGetValue(userId, out var source)
            ? source
            : null;
}

public interface IApplicationPreferencesStore
{
    Task<ApplicationPreferences> LoadAsync(CancellationToken cancellationToken = default);

    Task SaveSlideshowTargetFolderAsync(string folderPath, CancellationToken cancellationToken = default);

    Task SaveRenderLibraryTargetAsync(
        RenderLibraryTargetPreference target,
        CancellationToken cancellationToken = default);

    Task SavePreferredLibraryAsync(
        Guid userId,
        Guid libraryId,
        CancellationToken cancellationToken = default);

    Task SaveRenderLibraryLocalMirrorAsync(
        Guid libraryId,
        RenderLibraryLocalMirrorPreference mirror,
        CancellationToken cancellationToken = default);

    Task ClearRenderLibraryLocalMirrorAsync(
        Guid libraryId,
        CancellationToken cancellationToken = default);

    Task SaveOneDriveLocalSourceAsync(
        Guid userId,
        OneDriveLocalSourcePreference source,
        CancellationToken cancellationToken = default);

    Task ClearOneDriveLocalSourceAsync(
        Guid userId,
        CancellationToken cancellationToken = default);

    Task SaveGoogleDriveLocalSourceAsync(
        Guid userId,
        GoogleDriveLocalSourcePreference source,
        CancellationToken cancellationToken = default);

    Task ClearGoogleDriveLocalSourceAsync(
        Guid userId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// This default body completes without storing anything. An implementation that does not
    /// override it drops the thumbnail size silently.
    /// </summary>
    Task SaveGalleryThumbnailSizeAsync(
        GalleryThumbnailSize size,
        CancellationToken cancellationToken = default) =>
        Task.CompletedTask;
}

public sealed record TenantSettingsSnapshot
{
    public TenantSettingsSnapshot(
        Guid tenantId,
        RenderLibraryTargetPreference? renderLibraryTarget)
    {
        // Only the tenant id is validated. A null render target is accepted and kept as null.
        if (tenantId == Guid.Empty)
        {
            throw new ArgumentException("A tenant id is required.", nameof(tenantId));
        }

        TenantId = tenantId;
        RenderLibraryTarget = renderLibraryTarget;
    }

    public Guid TenantId { get; }

    public RenderLibraryTargetPreference? RenderLibraryTarget { get; }
}
