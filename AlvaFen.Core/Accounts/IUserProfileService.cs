/*
 * Contract that reads the current user's profile and saves an update to it, both returning
 * UserProfileDetails.
 */
namespace AlvaFen.Core.Accounts;

public interface IUserProfileService
{
    Task<UserProfileDetails> GetCurrentAsync(
        CancellationToken cancellationToken = default);

    Task<UserProfileDetails> SaveCurrentAsync(
        UserProfileUpdate update,
        CancellationToken cancellationToken = default);
}
