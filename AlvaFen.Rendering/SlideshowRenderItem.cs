/*
 * Bundles a render request with output naming, capture time and the asset identifiers used for
 * publishing.
 */
namespace AlvaFen.Rendering;

public sealed record SlideshowRenderItem(
    TeltemexRenderRequest Request,
    string OutputFileName,
    DateTimeOffset? CaptureTimestamp,
    Func<byte[]>? MapImageLoader = null,
    Guid MediaAssetId = default,
    Guid? MapVisualAssetId = null)
{
    /// <summary>
    /// Runs the loader on every call; without a loader, Request is returned unchanged.
    /// </summary>
    public TeltemexRenderRequest CreateRequest() => MapImageLoader is null ? Request : Request with
    {
        MapImageBytes = MapImageLoader(),
    };
}
