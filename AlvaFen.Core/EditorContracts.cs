namespace AlvaFen.Core;

/// <summary>
/// A map editor's PNG preview with the full size of the upright source.
/// </summary>
public sealed record MapEditorSource(byte[] PreviewPngBytes, int SourceWidth, int SourceHeight);

/// <summary>
/// A photo editor's PNG preview with the full size of the upright source.
/// </summary>
public sealed record PhotoEditorSource(byte[] PreviewPngBytes, int SourceWidth, int SourceHeight);

public enum PhotoEditorOrientation
{
    Landscape = 0,
    Portrait = 1,
}

public sealed record PhotoEditorSize(int Width, int Height);

public static class PhotoEditorContract
{
    /// <summary>
    /// The largest photo export for an orientation: 3840 by 2160 landscape, 2160 by 3840 portrait.
    /// </summary>
    public static PhotoEditorSize MaximumSize(PhotoEditorOrientation orientation) =>
        orientation == PhotoEditorOrientation.Portrait ? new(2160, 3840) : new(3840, 2160);
}
