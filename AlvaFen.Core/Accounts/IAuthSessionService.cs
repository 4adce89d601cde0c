/*
 * Contract for password sign-in and sign-up, password-reset and confirmation-resend requests,
 * getting or refreshing the current session, and sign-out. Sign-in, refresh and get each return an
 * AuthenticatedSession, and sign-up returns a SignUpResult. Reset, resend and sign-out return only
 * a Task, and each method takes an optional cancellation token.
 */
namespace AlvaFen.Core.Accounts;

public interface IAuthSessionService
{
    Task<AuthenticatedSession> SignInWithPasswordAsync(
        SignInWithPasswordRequest request,
        CancellationToken cancellationToken = default);

    Task<SignUpResult> SignUpWithPasswordAsync(
        SignUpWithPasswordRequest request,
        CancellationToken cancellationToken = default);

    Task RequestPasswordResetAsync(
        PasswordResetRequest request,
        CancellationToken cancellationToken = default);

    Task ResendConfirmationAsync(
        ResendConfirmationRequest request,
        CancellationToken cancellationToken = default);

    Task<AuthenticatedSession> RefreshCurrentSessionAsync(
        CancellationToken cancellationToken = default);

    Task<AuthenticatedSession> GetCurrentSessionAsync(
        CancellationToken cancellationToken = default);

    Task SignOutAsync(CancellationToken cancellationToken = default);
}
