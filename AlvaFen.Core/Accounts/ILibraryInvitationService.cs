/*
 * Contract for library invitations: list them by library id, create one from a request, revoke one
 * by library and invitation id, and accept the current user's pending invitations. Acceptance
 * returns a read-only list of AcceptedLibraryInvitation.
 */
namespace AlvaFen.Core.Accounts;

public interface ILibraryInvitationService
{
    Task<IReadOnlyList<LibraryInvitation>> ListAsync(
        Guid libraryId,
        CancellationToken cancellationToken = default);

    Task<LibraryInvitation> CreateAsync(
        CreateLibraryInvitationRequest request,
        CancellationToken cancellationToken = default);

    Task RevokeAsync(
        Guid libraryId,
        Guid invitationId,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<AcceptedLibraryInvitation>>
        AcceptPendingForCurrentUserAsync(
            CancellationToken cancellationToken = default);
}
