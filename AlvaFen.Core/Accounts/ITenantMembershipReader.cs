/*
 * Contract returning a user's tenant memberships, as a read-only list, for a lookup request.
 */
namespace AlvaFen.Core.Accounts;

public interface ITenantMembershipReader
{
    Task<IReadOnlyList<TenantMembership>> ListForUserAsync(
        TenantMembershipLookupRequest request,
        CancellationToken cancellationToken = default);
}
