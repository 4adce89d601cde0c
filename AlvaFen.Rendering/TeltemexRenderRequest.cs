/*
 * Carries one render's inputs: canvas size, source path, year, location, name lists and optional
 * map image bytes.
 */
namespace AlvaFen.Rendering;

public sealed record TeltemexRenderRequest(
    RenderCanvasSize CanvasSize,
    string SourcePath,
    string CaptureYear,
    string LocationName,
    IReadOnlyList<string> EventNames,
    IReadOnlyList<string> PersonNames,
    IReadOnlyList<string> TagNames,
    byte[]? MapImageBytes);
