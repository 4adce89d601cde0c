/*
 * Sealed positional records hold flat snapshots of locations, people, person categories, events,
 * event categories and tags, each keyed by a Guid and compared by value, with nullable fields for
 * optional links and details.
 */
using System;

namespace AlvaFen.Core.Context;

/// <summary>
/// Callers must pass the first four values; ParentLocationId and every later parameter default to
/// null.
/// </summary>
public sealed record LocationContextItem(
    Guid LocationId,
    string Name,
    string LocationType,
    Guid? MapVisualAssetId,
    Guid? ParentLocationId = null,
    string? Description = null,
    string? PoiCategory = null,
    decimal? Latitude = null,
    decimal? Longitude = null);

public sealed record PersonContextItem(
    Guid PersonId,
    string DisplayName,
    Guid? PersonCategoryId,
    string? PersonCategoryName);

public sealed record PersonCategoryContextItem(
    Guid PersonCategoryId,
    string Name,
    string CategoryType);

/// <summary>
/// StartsAt and EndsAt are independently nullable.
/// </summary>
public sealed record EventContextItem(
    Guid EventId,
    string Name,
    string? Description,
    Guid? EventCategoryId,
    string? EventCategoryName,
    DateTimeOffset? StartsAt,
    DateTimeOffset? EndsAt);

public sealed record EventCategoryContextItem(
    Guid EventCategoryId,
    string Name,
    string CategoryType,
    string? Description);

public sealed record TagContextItem(
    Guid TagId,
    string Name);
