/*
 * Two contracts. A gateway, scoped by tenant and media asset, deletes every assignment of one
 * kind, checks whether a given context item is assigned, and inserts one. A service assigns or
 * clears context from request objects. The gateway takes explicit ids, while the service takes
 * requests and returns result types.
 */
namespace AlvaFen.Core.Context;

public interface IMediaContextAssignmentMutationGateway
{
    Task DeleteAllAsync(
        Guid tenantId,
        Guid mediaAssetId,
        MediaContextAssignmentKind kind,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// ExistsAsync and InsertAsync take the same four keys, so a caller can check for a row before
    /// inserting it. DeleteAllAsync uses the same keys without the context item id, which clears a
    /// whole kind at once.
    /// </summary>
    Task<bool> ExistsAsync(
        Guid tenantId,
        Guid mediaAssetId,
        MediaContextAssignmentKind kind,
        Guid contextItemId,
        CancellationToken cancellationToken = default);

    Task InsertAsync(
        Guid tenantId,
        Guid mediaAssetId,
        MediaContextAssignmentKind kind,
        Guid contextItemId,
        CancellationToken cancellationToken = default);
}

public interface IMediaContextAssignmentService
{
    Task<MediaContextAssignmentResult> AssignAsync(
        MediaContextAssignmentRequest request,
        CancellationToken cancellationToken = default);

    Task<MediaContextClearResult> ClearAsync(
        MediaContextClearRequest request,
        CancellationToken cancellationToken = default);
}
