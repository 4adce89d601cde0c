/*
 * Defines immutable request and result records for map renaming, copy-source lookup, derived-map
 * creation and media-to-context assignment. Result records pair a success flag with a message, and
 * the derived-create result can also carry an asset URI.
 */
using AlvaFen.Core;

namespace AlvaFen.Core.Context;

public sealed record MapRenameResult(bool Succeeded, string Message);

public sealed record MapEditCopySourceRequest(Guid TenantId, Guid SourceVisualAssetId);

public sealed record MapEditCopySource(
    Guid SourceVisualAssetId,
    string DisplayName,
    string FileName,
    string MimeType,
    byte[] ImageBytes);

public sealed record MapDerivedCreateRequest(
    Guid TenantId,
    Guid SourceVisualAssetId,
    string DisplayName,
    string FileName,
    string FullPath,
    string MimeType);

public sealed record MapDerivedCreateResult(bool Succeeded, string Message, string? AssetUri = null);

public sealed record MediaContextAssignmentRequest
{
    /// <summary>
    /// Wraps the single id in a one-item list and defers to the list constructor. A Guid.Empty id
    /// therefore throws there as well.
    /// </summary>
    public MediaContextAssignmentRequest(
        Guid tenantId,
        IReadOnlyList<Guid> mediaAssetIds,
        MediaContextAssignmentKind kind,
        Guid contextItemId)
        : this(tenantId, mediaAssetIds, kind, [contextItemId])
    {
    }

    public MediaContextAssignmentRequest(
        Guid tenantId,
        IReadOnlyList<Guid> mediaAssetIds,
        MediaContextAssignmentKind kind,
        IReadOnlyList<Guid> contextItemIds)
    {
        // The tenant check runs first, so a missing tenant fails before either id list is read.
        if (tenantId == Guid.Empty)
            throw new ArgumentException("A tenant id is required.", nameof(tenantId));

        // Drops Guid.Empty and repeated ids in first-seen order. For example, [a, empty, a]
        // becomes [a], and [empty] leaves nothing and throws below.
        List<Guid> normalizedContextItemIds = contextItemIds
            .Where(id => id != Guid.Empty)
            .Distinct()
            .ToList();

        if (normalizedContextItemIds.Count == 0)
            throw new ArgumentException("At least one context item id is required.", nameof(contextItemIds));

        TenantId = tenantId;
        // Media ids are filtered the same way, but an empty result is allowed here, unlike the
        // context item ids.
        MediaAssetIds = mediaAssetIds.Where(id => id != Guid.Empty).Distinct().ToList();
        Kind = kind;
        ContextItemIds = normalizedContextItemIds;
    }

    public Guid TenantId { get; }
    public IReadOnlyList<Guid> MediaAssetIds { get; }
    public MediaContextAssignmentKind Kind { get; }
    public IReadOnlyList<Guid> ContextItemIds { get; }
}
