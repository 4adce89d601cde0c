/*
 * Contract for a library's billing: read a billing snapshot by library id, or get a checkout or
 * billing-portal Uri, where checkout also takes a plan code.
 */
namespace AlvaFen.Core.Accounts;

public interface ILibraryBillingService
{
    Task<LibraryBillingSnapshot> GetAsync(
        Guid libraryId,
        CancellationToken cancellationToken = default);

    Task<Uri> CreateCheckoutAsync(
        Guid libraryId,
        string planCode,
        CancellationToken cancellationToken = default);

    Task<Uri> CreateBillingPortalAsync(
        Guid libraryId,
        CancellationToken cancellationToken = default);
}
