/*
 * Contract for platform administration: check whether the current user is an administrator and
 * list users or libraries, with optional search text. It also grants or revokes user and library
 * access, and suspends or unsuspends a user with an optional reason. Grants return a Guid, and
 * revocations return an int.
 */
namespace AlvaFen.Core.Accounts;

public interface IPlatformAccessAdministrationService
{
    Task<bool> IsCurrentUserAdministratorAsync(
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<PlatformUserAccessSummary>> ListUsersAsync(
        string? searchText = null,
        CancellationToken cancellationToken = default);

    Task<Guid> GrantUserAccessAsync(
        UserAccessGrantRequest request,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Revoking user access takes the same UserAccessGrantRequest type as granting, whereas library
    /// revocation has its own LibraryAccessRevocationRequest.
    /// </summary>
    Task<int> RevokeUserAccessAsync(
        UserAccessGrantRequest request,
        CancellationToken cancellationToken = default);

    Task SetUserSuspendedAsync(
        Guid userId,
        bool suspended,
        string? reason,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<PlatformLibraryAccessSummary>> ListLibrariesAsync(
        string? searchText = null,
        CancellationToken cancellationToken = default);

    Task<Guid> GrantLibraryAccessAsync(
        LibraryAccessGrantRequest request,
        CancellationToken cancellationToken = default);

    Task<int> RevokeLibraryAccessAsync(
        LibraryAccessRevocationRequest request,
        CancellationToken cancellationToken = default);
}
