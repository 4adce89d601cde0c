namespace AlvaFen.Core.Accounts;

/// <summary>
/// Request and result types of the account service contracts. The contracts' implementer fills in
/// their members; this library reads none of them.
/// </summary>
public sealed record AdminMfaStatus;

public sealed record AdminMfaFactor;

public sealed record AdminMfaEnrollment;

public sealed record AuthenticatedSession;

public sealed record SignInWithPasswordRequest;

public sealed record SignUpWithPasswordRequest;

public sealed record SignUpResult;

public sealed record PasswordResetRequest;

public sealed record ResendConfirmationRequest;

public sealed record BaseLibrarySeedResult;

public sealed record BaseLibraryDescriptor;

public sealed record BaseLibraryPublicationResult;

public sealed record LibraryAccessState;

public sealed record BillingPlan;

public sealed record CreateLibraryInvitationRequest;

public sealed record PlatformUserAccessSummary;

public sealed record PlatformLibraryAccessSummary;

public sealed record UserAccessGrantRequest;

public sealed record LibraryAccessGrantRequest;

public sealed record LibraryAccessRevocationRequest;

public sealed record RenderLibraryMemberAccess;

public sealed record SaveRenderLibraryMemberAccessRequest;

public sealed record TenantMembership;

public sealed record TenantMembershipLookupRequest;
