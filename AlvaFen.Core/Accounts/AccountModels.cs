/*
 * Enumerations for tenant, role, library, seeding, access, billing, grant, invitation and
 * render-snapshot states. Each member has an explicit integer, so the numbers stay fixed if
 * members are reordered or new ones are inserted.
 */
namespace AlvaFen.Core.Accounts;

public enum TenantStatus
{
    Active = 0,
    Suspended = 1,
    Archived = 2,
}

public enum TenantRole
{
    Owner = 0,
    Admin = 1,
    Editor = 2,
    Viewer = 3,
    FrameDevice = 4,
}

public enum LibraryKind
{
    Customer = 0,
    BaseTemplate = 1,
}

public enum BaseLibrarySeedStatus
{
    NotRequired = 0,
    Pending = 1,
    Completed = 2,
    Failed = 3,
}

/// <summary>
/// FixedTerm and Lifetime here share names with LibraryAccessGrantType, and Beta, Developer and
/// Manual share names with UserAccessGrantType, but the numbers differ, so a conversion must go by
/// name rather than by cast. For example, casting LibraryAccessGrantType.FixedTerm (0) to this enum
/// gives None.
/// </summary>
public enum TeltemexAccessSource
{
    None = 0,
    Subscription = 1,
    FixedTerm = 2,
    Lifetime = 3,
    Beta = 4,
    Developer = 5,
    Manual = 6,
    LibraryStatus = 7,
}

public enum TeltemexAccessStatus
{
    Enabled = 0,
    Grace = 1,
    Disabled = 2,
    Suspended = 3,
}

public enum BillingSubscriptionStatus
{
    Incomplete = 0,
    Trialing = 1,
    Active = 2,
    PastDue = 3,
    Canceled = 4,
    Unpaid = 5,
    Paused = 6,
}

public enum LibraryAccessGrantType
{
    FixedTerm = 0,
    Lifetime = 1,
}

public enum UserAccessGrantType
{
    Beta = 0,
    Developer = 1,
    Manual = 2,
}

public enum LibraryInvitationStatus
{
    Pending = 0,
    Accepted = 1,
    Revoked = 2,
    Expired = 3,
}

public enum RenderLibrarySnapshotProvider
{
    OneDrive = 0,
    GoogleDrive = 1,
    Dropbox = 2,
}

public enum RenderLibraryMemberAccessMode
{
    PrimaryLibrary = 0,
    ReadOnlySnapshot = 1,
}
