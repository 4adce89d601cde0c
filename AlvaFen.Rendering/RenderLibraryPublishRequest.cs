/*
 * Immutable records carry a tenant's publish request of profiles and media, plan items that each
 * pair one media asset with one profile, and outcomes that each wrap a plan item.
 */
using AlvaFen.Core.RenderLibrary;

namespace AlvaFen.Rendering;

public sealed record RenderLibraryPublishRequest(
    Guid TenantId,
    IReadOnlyList<RenderLibraryProfile> Profiles,
    IReadOnlyList<RenderLibraryPublishMedia> Media);

public sealed record RenderLibraryPlanItem(
    Guid MediaAssetId,
    string SourceFileName,
    RenderLibraryProfile Profile,
    string RelativeOutputPath,
    string RenderInputHash,
    RenderLibraryPlanStatus Status);

/// <summary>
/// Error defaults to null when a caller leaves it out.
/// </summary>
public sealed record RenderLibraryPublishOutcome(
    RenderLibraryPlanItem Plan,
    RenderLibraryPublishOutcomeKind Kind,
    string? Error = null);
