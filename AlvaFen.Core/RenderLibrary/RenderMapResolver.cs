using AlvaFen.Core.Context;

namespace AlvaFen.Core.RenderLibrary;

public sealed record ResolvedRenderMap(Guid VisualAssetId, byte[] ImageBytes);

public static class RenderMapResolver
{
    /// <summary>
    /// Walks from the location up through its parents to the first one whose map picture the
    /// snapshot holds; a missing parent or a loop ends the walk, and no map gives null.
    /// </summary>
    public static ResolvedRenderMap? ResolveNearest(LocationContextItem? location, MemoryContextSnapshot snapshot)
    {
        var visited = new HashSet<Guid>();
        for (var current = location; current is not null && visited.Add(current.LocationId);
            current = snapshot.Locations.FirstOrDefault(item => item.LocationId == current.ParentLocationId))
        {
            if (current.MapVisualAssetId is { } mapId &&
                snapshot.MapImages.TryGetValue(mapId, out var bytes) && bytes.Length > 0)
                return new ResolvedRenderMap(mapId, bytes);
        }

        return null;
    }
}
