/*
 * Builds Render Library publish requests for slideshow render items by joining each item with its
 * catalog entry, indexed metadata and the memory-context snapshot. The list overload looks up both
 * entries by media id and delegates to the per-item overload. The per-item overload validates
 * identities, turns referenced locations, events, people and tags into id-name pairs, and fills in
 * a nearest-location map when the item lacks its own.
 */
using AlvaFen.Core.Context;
using AlvaFen.Core.RenderLibrary;
using AlvaFen.Core.Slideshow;

namespace AlvaFen.Rendering;

public static class SlideshowRenderLibraryRequestFactory
{
    /// <summary>
    /// Fails on the first item whose media id is missing from either dictionary, so no partial
    /// request is returned.
    /// </summary>
    public static RenderLibraryPublishRequest Create(
        Guid tenantId,
        RenderLibraryProfile profile,
        IReadOnlyList<SlideshowRenderItem> renderItems,
        IReadOnlyDictionary<Guid, SlideshowMediaCatalogItem> catalogByMedia,
        MemoryContextSnapshot memoryContext,
        IReadOnlyDictionary<Guid, MediaMetadataIndexItem> metadataByMedia)
    {
        ArgumentNullException.ThrowIfNull(renderItems);
        ArgumentNullException.ThrowIfNull(catalogByMedia);
        ArgumentNullException.ThrowIfNull(metadataByMedia);

        var media = new List<RenderLibraryPublishMedia>(renderItems.Count);
        foreach (var renderItem in renderItems)
        {
            if (!catalogByMedia.TryGetValue(renderItem.MediaAssetId, out var catalogItem)
                || !metadataByMedia.TryGetValue(renderItem.MediaAssetId, out var metadata))
            {
                throw new InvalidOperationException($"Render Library metadata is incomplete for {renderItem.OutputFileName}.");
            }
            // Reuses the per-item overload so every item gets the same validation; Single succeeds
            // because that overload builds exactly one media entry.
            media.Add(Create(
                tenantId,
                profile,
                renderItem,
                catalogItem,
                memoryContext,
                metadata).Media.Single());
        }
        // An empty item list yields a request with the profile and no media.
        return new(tenantId, [profile], media);
    }

    public static RenderLibraryPublishRequest Create(
        Guid tenantId,
        RenderLibraryProfile profile,
        SlideshowRenderItem renderItem,
        SlideshowMediaCatalogItem catalogItem,
        MemoryContextSnapshot memoryContext,
        MediaMetadataIndexItem metadata)
    {
        ArgumentNullException.ThrowIfNull(profile);
        ArgumentNullException.ThrowIfNull(renderItem);
        ArgumentNullException.ThrowIfNull(catalogItem);
        ArgumentNullException.ThrowIfNull(memoryContext);
        ArgumentNullException.ThrowIfNull(metadata);
        if (tenantId == Guid.Empty || catalogItem.StorageSourceId == Guid.Empty) throw new ArgumentException("Tenant and source storage identities are required.");
        // The render item, catalog entry and metadata must all name the same non-empty media
        // asset.
        if (renderItem.MediaAssetId == Guid.Empty
            || renderItem.MediaAssetId != catalogItem.MediaAssetId
            || metadata.MediaAssetId != catalogItem.MediaAssetId)
        {
            throw new ArgumentException("The slideshow render identities do not match.");
        }

        // Locations use culture-sensitive, case-insensitive name order, while events, people and
        // tags below are ordered ordinally.
        var locations = memoryContext.Locations
            .Where(item => metadata.LocationIds.Contains(item.LocationId))
            .OrderBy(item => item.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
        // The first location by case-insensitive name order anchors the map fallback; no
        // matching locations gives null.
        var firstLocation = locations.FirstOrDefault();
        // Invokes the item's map loader, if any, once here, so the loaded bytes are reused for
        // both the map check and the output.
        var request = renderItem.CreateRequest();
        // A nearest map is resolved when either the map asset id or the loaded bytes are missing;
        // each output field still prefers the item's own value and falls back to the resolved map.
        ResolvedRenderMap? map = renderItem.MapVisualAssetId is null || request.MapImageBytes is null
            ? RenderMapResolver.ResolveNearest(firstLocation, memoryContext)
            : null;
        return new(
            tenantId,
            [profile],
            [new(
                catalogItem.MediaAssetId,
                catalogItem.StorageSourceId,
                catalogItem.FileName,
                request.SourcePath,
                catalogItem.FileUri,
                RelativeFolder(catalogItem.FileUri),
                renderItem.CaptureTimestamp ?? catalogItem.CaptureTimestamp,
                locations.Select(item => new RenderLibraryContextValue(item.LocationId, item.Name)).ToList(),
                memoryContext.Events.Where(item => metadata.EventIds.Contains(item.EventId)).OrderBy(item => item.Name, StringComparer.Ordinal).Select(item => new RenderLibraryContextValue(item.EventId, item.Name)).ToList(),
                memoryContext.People.Where(item => metadata.PersonIds.Contains(item.PersonId)).OrderBy(item => item.DisplayName, StringComparer.Ordinal).Select(item => new RenderLibraryContextValue(item.PersonId, item.DisplayName)).ToList(),
                memoryContext.Tags.Where(item => metadata.TagIds.Contains(item.TagId)).OrderBy(item => item.Name, StringComparer.Ordinal).Select(item => new RenderLibraryContextValue(item.TagId, item.Name)).ToList(),
                renderItem.MapVisualAssetId ?? map?.VisualAssetId,
                request.MapImageBytes ?? map?.ImageBytes,
                catalogItem.SourceChecksumSha256)]);
    }

    /// <summary>
    /// Returns the folder part of a file URI, for example "\a\b\c.jpg" becomes "a/b/c.jpg" and then
    /// "a/b"; a bare file name has no separator and yields null.
    /// </summary>
    private static string? RelativeFolder(string fileUri)
    {
        var normalized = fileUri.Replace('\\', '/').Trim('/');
        var separator = normalized.LastIndexOf('/');
        return separator > 0 ? normalized[..separator] : null;
    }
}
