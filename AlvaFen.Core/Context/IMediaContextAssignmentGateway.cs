/*
 * Contract fetching the context assignment rows for a list of media asset ids within one tenant.
 */
namespace AlvaFen.Core.Context;

public interface IMediaContextAssignmentGateway
{
    Task<MediaContextAssignmentRows> GetAssignmentsAsync(
        Guid tenantId,
        IReadOnlyList<Guid> mediaAssetIds,
        CancellationToken cancellationToken = default);
}
