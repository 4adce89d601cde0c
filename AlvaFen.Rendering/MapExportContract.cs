namespace AlvaFen.Rendering;

/// <summary>Centralized fixed geometry for the 500x500 map export image.</summary>
public static class MapExportContract
{
    public const int OutputWidth = 500;
    public const int OutputHeight = 500;

    /// <summary>
    /// Both dimensions must match exactly; a 500x499 or 1000x1000 image is rejected, not scaled.
    /// </summary>
    public static bool IsExactMapSize(int width, int height)
        => width == OutputWidth && height == OutputHeight;
}
