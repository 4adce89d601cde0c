/*
 * Contract for map assets: load one asset or a batch, assign, delete, rename, get the source for
 * an edit copy, and create a derived map. Each operation has its own request and result type, and
 * all take an optional cancellation token.
 */
namespace AlvaFen.Core.Context;

public interface IMapWorkflowService
{
    Task<MapAssetLoadResult> LoadAsync(
        MapAssetLoadRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The batch form has its own request and result types rather than taking a list of single-load
    /// requests.
    /// </summary>
    Task<MapAssetBatchLoadResult> LoadManyAsync(
        MapAssetBatchLoadRequest request,
        CancellationToken cancellationToken = default);

    Task<MapAssignmentResult> AssignAsync(
        MapAssignmentRequest request,
        CancellationToken cancellationToken = default);

    Task<MapDeletionResult> DeleteAsync(
        MapDeletionRequest request,
        CancellationToken cancellationToken = default);

    Task<MapRenameResult> RenameAsync(
        MapRenameRequest request,
        CancellationToken cancellationToken = default);

    Task<MapEditCopySource> GetEditCopySourceAsync(
        MapEditCopySourceRequest request,
        CancellationToken cancellationToken = default);

    Task<MapDerivedCreateResult> CreateDerivedAsync(
        MapDerivedCreateRequest request,
        CancellationToken cancellationToken = default);
}
