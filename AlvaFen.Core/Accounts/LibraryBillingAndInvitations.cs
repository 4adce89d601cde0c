namespace AlvaFen.Core.Accounts;

/// <summary>
/// Represents active subscription access for a premium library.
/// </summary>
/// <param name="SubscriptionId">The subscription identifier.</param>
/// <param name="PlanId">The selected billing plan identifier.</param>
/// <param name="Status">The Stripe-mirrored access status.</param>
/// <param name="CurrentPeriodStart">The current paid period start.</param>
/// <param name="CurrentPeriodEnd">The current paid period end.</param>
/// <param name="TrialEnd">The trial end, when present.</param>
/// <param name="PastDueSince">The failed payment start, when present.</param>
/// <param name="CancelAtPeriodEnd">A value indicating whether access ends at period end.</param>
/// <param name="CancelledAt">The cancellation timestamp, when present.</param>
/// <param name="UpdatedAt">The snapshot update timestamp.</param>
public sealed record LibrarySubscription(
    Guid SubscriptionId,
    Guid? PlanId,
    BillingSubscriptionStatus Status,
    DateTimeOffset? CurrentPeriodStart,
    DateTimeOffset? CurrentPeriodEnd,
    DateTimeOffset? TrialEnd,
    DateTimeOffset? PastDueSince,
    bool CancelAtPeriodEnd,
    DateTimeOffset? CancelledAt,
    DateTimeOffset UpdatedAt)
{
    /// <summary>
    /// Gets a value indicating whether checkout may start.
    /// </summary>
    public bool CanStartNewCheckout => Status == BillingSubscriptionStatus.Canceled;
}

/// <summary>
/// Returns the billing plans and the current subscription state for one library.
/// </summary>
/// <param name="LibraryId">The library identifier.</param>
/// <param name="Plans">The billing plans.</param>
/// <param name="Subscription">The current subscription, if the library has one.</param>
public sealed record LibraryBillingSnapshot(
    Guid LibraryId,
    IReadOnlyList<BillingPlan> Plans,
    LibrarySubscription? Subscription)
{
    /// <summary>
    /// Gets a value indicating whether checkout may start.
    /// </summary>
    public bool CanStartCheckout => Subscription?.CanStartNewCheckout ?? true;

    /// <summary>
    /// Gets a value indicating whether Stripe portal access exists.
    /// </summary>
    public bool CanManageBilling => Subscription is not null;
}

/// <summary>
/// Represents a pending or completed library invitation.
/// </summary>
/// <param name="InvitationId">The invitation identifier.</param>
/// <param name="LibraryId">The target library.</param>
/// <param name="InvitedEmail">The normalized invited email.</param>
/// <param name="Role">The role offered by the invitation.</param>
/// <param name="Status">The current lifecycle status.</param>
/// <param name="CreatedAt">The creation timestamp.</param>
/// <param name="ExpiresAt">The expiration timestamp.</param>
/// <param name="AcceptedAt">The acceptance timestamp, if accepted.</param>
/// <param name="AcceptedByUserId">The accepting account, if accepted.</param>
public sealed record LibraryInvitation(
    Guid InvitationId,
    Guid LibraryId,
    string InvitedEmail,
    TenantRole Role,
    LibraryInvitationStatus Status,
    DateTimeOffset CreatedAt,
    DateTimeOffset ExpiresAt,
    DateTimeOffset? AcceptedAt,
    Guid? AcceptedByUserId);

/// <summary>
/// Represents the result of accepting a library invitation.
/// </summary>
/// <param name="InvitationId">The accepted invitation identifier.</param>
/// <param name="LibraryId">The joined library.</param>
/// <param name="LibraryName">The joined library name.</param>
/// <param name="Role">The granted role.</param>
public sealed record AcceptedLibraryInvitation(
    Guid InvitationId,
    Guid LibraryId,
    string LibraryName,
    TenantRole Role);
