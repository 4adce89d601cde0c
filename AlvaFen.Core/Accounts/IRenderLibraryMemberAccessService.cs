/*
 * Contract that lists the render-library member access entries for a library and saves one from a
 * request, returning a RenderLibraryMemberAccess.
 */
namespace AlvaFen.Core.Accounts;

public interface IRenderLibraryMemberAccessService
{
    Task<IReadOnlyList<RenderLibraryMemberAccess>> ListAsync(
        Guid libraryId,
        CancellationToken cancellationToken = default);

    Task<RenderLibraryMemberAccess> SaveAsync(
        SaveRenderLibraryMemberAccessRequest request,
        CancellationToken cancellationToken = default);
}
