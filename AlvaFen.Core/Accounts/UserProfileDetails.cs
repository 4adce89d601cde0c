/*
 * Immutable profile record. The constructor rejects an empty user id with an ArgumentException and
 * normalizes every text field the same way: null, empty or whitespace-only input becomes null, and
 * anything else is trimmed. No length limits apply here, unlike UserProfileUpdate.
 */
using System;

namespace AlvaFen.Core.Accounts;

/// <summary>
/// As a record with get-only properties, equality compares the normalized values, so profiles built
/// with the emails " a@b " and "a@b" compare equal.
/// </summary>
public sealed record UserProfileDetails
{
    public UserProfileDetails(
        Guid userId,
        string? email,
        string? displayName,
        string? phoneNumber,
        string? addressLine1,
        string? addressLine2,
        string? city,
        string? stateRegion,
        string? postalCode,
        string? country)
    {
        UserId = RequireUserId(userId);
        Email = Normalize(email);
        DisplayName = Normalize(displayName);
        PhoneNumber = Normalize(phoneNumber);
        AddressLine1 = Normalize(addressLine1);
        AddressLine2 = Normalize(addressLine2);
        City = Normalize(city);
        StateRegion = Normalize(stateRegion);
        PostalCode = Normalize(postalCode);
        Country = Normalize(country);
    }

    public Guid UserId { get; }
    public string? Email { get; }
    public string? DisplayName { get; }
    public string? PhoneNumber { get; }
    public string? AddressLine1 { get; }
    public string? AddressLine2 { get; }
    public string? City { get; }
    public string? StateRegion { get; }
    public string? PostalCode { get; }
    public string? Country { get; }

    private static Guid RequireUserId(Guid value)
    {
        // Guid.Empty is the only value rejected; any other Guid is kept as given.
        if (value == Guid.Empty)
        {
            throw new ArgumentException("An authenticated user id is required.", nameof(value));
        }

        return value;
    }

    private static string? Normalize(string? value)
    {
        // For example, " x " becomes "x", and "   " or "" becomes null.
        return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
    }
}
