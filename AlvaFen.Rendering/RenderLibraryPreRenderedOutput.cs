/*
 * Pairs rendered image bytes with a relative path; PublishedNow defaults to false.
 */
namespace AlvaFen.Rendering;


public sealed record RenderLibraryPreRenderedOutput(string RelativePath, byte[] ImageBytes, bool PublishedNow = false);
