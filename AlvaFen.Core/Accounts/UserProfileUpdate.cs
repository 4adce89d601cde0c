/*
 * Validated profile change. The constructor trims each field and turns null, empty or whitespace
 * input into null. It throws ArgumentException when a trimmed value exceeds its field's limit or
 * when the display name is missing. Display name is the only required field; all the others may be
 * null.
 */
using System;

namespace AlvaFen.Core.Accounts;

public sealed record UserProfileUpdate
{
    public UserProfileUpdate(
        string? displayName,
        string? phoneNumber,
        string? addressLine1,
        string? addressLine2,
        string? city,
        string? stateRegion,
        string? postalCode,
        string? country)
    {
        // Limits are checked after trimming: a 158-character name padded with spaces on both sides
        // is accepted, while 161 characters are rejected.
        DisplayName = Required(displayName, 160, "Display name");
        PhoneNumber = Optional(phoneNumber, 40, "Phone number");
        AddressLine1 = Optional(addressLine1, 200, "Address line 1");
        AddressLine2 = Optional(addressLine2, 200, "Address line 2");
        City = Optional(city, 120, "City");
        StateRegion = Optional(stateRegion, 120, "State / region");
        PostalCode = Optional(postalCode, 32, "Postal code");
        Country = Optional(country, 120, "Country");
    }

    public string DisplayName { get; }
    public string? PhoneNumber { get; }
    public string? AddressLine1 { get; }
    public string? AddressLine2 { get; }
    public string? City { get; }
    public string? StateRegion { get; }
    public string? PostalCode { get; }
    public string? Country { get; }

    private static string Required(string? value, int maximumLength, string label)
    {
        // Required reuses Optional, so whitespace-only input first becomes null and then triggers
        // the "is required" exception. An overlong value throws the length message from inside
        // Optional before the null check is reached.
        return Optional(value, maximumLength, label)
            ?? throw new ArgumentException(label + " is required.");
    }

    private static string? Optional(string? value, int maximumLength, string label)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        var normalized = value.Trim();
        if (normalized.Length > maximumLength)
        {
            // Unlike UserProfileDetails, these exceptions carry no parameter name; the label in
            // the message identifies the field.
            throw new ArgumentException(
                $"{label} cannot exceed {maximumLength} characters.");
        }

        return normalized;
    }
}
