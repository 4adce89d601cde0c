/*
 * Carries the tenant and map visual asset ids for a deletion and rejects an empty id of either
 * kind when constructed.
 */
using System;

namespace AlvaFen.Core.Context;

public sealed record MapDeletionRequest
{
    public MapDeletionRequest(Guid tenantId, Guid visualAssetId)
    {
        // The tenant check runs first, so when both ids are empty the exception names tenantId.
        if (tenantId == Guid.Empty) throw new ArgumentException("A tenant id is required.", nameof(tenantId));
        if (visualAssetId == Guid.Empty) throw new ArgumentException("A map visual asset id is required.", nameof(visualAssetId));
        TenantId = tenantId;
        VisualAssetId = visualAssetId;
    }

    public Guid TenantId { get; }

    public Guid VisualAssetId { get; }
}
