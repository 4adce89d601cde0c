/*
 * Carries one crop export's inputs: source and destination paths, a source rectangle, and an
 * optional pin.
 */
namespace AlvaFen.Rendering;

/// <summary>
/// As a record, two requests are equal only when all nine values match, including the pin
/// coordinates when PinVisible is false.
/// </summary>
public sealed record MapCropExportRequest(
    string SourcePath,
    string DestinationPath,
    double SourceX,
    double SourceY,
    double SourceWidth,
    double SourceHeight,
    bool PinVisible,
    double PinX,
    double PinY);
