/*
 * Contract returning the current user's library access states as a read-only list.
 */
namespace AlvaFen.Core.Accounts;

public interface ILibraryAccessReader
{
    Task<IReadOnlyList<LibraryAccessState>> ListForCurrentUserAsync(
        CancellationToken cancellationToken = default);
}
