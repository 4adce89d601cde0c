using AlvaFen.Core;

namespace AlvaFen.Rendering;

/// <summary>
/// A crop frame in upright source pixels, written at OutputWidth by OutputHeight within the
/// orientation's maximum size.
/// </summary>
public sealed record PhotoCropExportRequest(
    string SourcePath,
    string DestinationPath,
    double SourceX,
    double SourceY,
    double SourceWidth,
    double SourceHeight,
    PhotoEditorOrientation Orientation,
    int OutputWidth,
    int OutputHeight);
