namespace AlvaFen.Core.Context;

/// <summary>
/// The context items of a library, with the map pictures keyed by their visual asset id.
/// </summary>
public sealed record MemoryContextSnapshot(
    IReadOnlyList<LocationContextItem> Locations,
    IReadOnlyList<PersonContextItem> People,
    IReadOnlyList<EventContextItem> Events,
    IReadOnlyList<TagContextItem> Tags,
    IReadOnlyDictionary<Guid, byte[]> MapImages);
