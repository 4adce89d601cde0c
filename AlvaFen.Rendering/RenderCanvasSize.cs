namespace AlvaFen.Rendering;

/// <summary>
/// A named render canvas, such as "wide-1080" or "tall-1920", and its size in pixels.
/// </summary>
public sealed record RenderCanvasSize(string Key, int Width, int Height);
