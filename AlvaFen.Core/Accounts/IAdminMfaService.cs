/*
 * Contract for administrator MFA: read the status, list factors, enroll a factor, remove a pending
 * factor by id, verify a code against a factor, and require a verified state. SessionRevision is a
 * synchronous property, and every method takes an optional cancellation token.
 */
namespace AlvaFen.Core.Accounts;

public interface IAdminMfaService
{
    long SessionRevision { get; }

    Task<AdminMfaStatus> GetStatusAsync(
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<AdminMfaFactor>> ListFactorsAsync(
        CancellationToken cancellationToken = default);

    Task<AdminMfaEnrollment> EnrollAsync(
        CancellationToken cancellationToken = default);

    Task RemovePendingFactorAsync(
        string factorId,
        CancellationToken cancellationToken = default);

    Task VerifyAsync(
        string factorId,
        string code,
        CancellationToken cancellationToken = default);

    Task RequireVerifiedAsync(CancellationToken cancellationToken = default);
}
