/*
 * Contract for ensuring the personal library is seeded, fetching the visible base library, which
 * may be null, and publishing it.
 */
namespace AlvaFen.Core.Accounts;

public interface IBaseLibraryService
{
    Task<BaseLibrarySeedResult> EnsurePersonalLibrarySeededAsync(
        CancellationToken cancellationToken = default);

    Task<BaseLibraryDescriptor?> GetVisibleBaseLibraryAsync(
        CancellationToken cancellationToken = default);

    Task<BaseLibraryPublicationResult> PublishAsync(
        CancellationToken cancellationToken = default);
}
