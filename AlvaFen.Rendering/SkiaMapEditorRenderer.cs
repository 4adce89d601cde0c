/*
 * Makes a downscaled PNG preview of a map image and exports a fixed-size crop of it, optionally
 * with a drawn pin, to a new JPEG or PNG file. Both paths decode through SkiaOrientedImageDecoder,
 * so every coordinate refers to the upright image rather than the stored pixels. Export validates
 * the request, checks the crop against the decoded size, and stretches the crop to the
 * MapExportContract output size. It then draws the pin in output pixels and writes the encoded
 * bytes to a file that must not exist yet.
 */
using AlvaFen.Core;
using SkiaSharp;

namespace AlvaFen.Rendering;

/// <summary>
/// Loads and exports the supported v1 map edits through SkiaSharp.
/// </summary>
public sealed class SkiaMapEditorRenderer
{
    /// <summary>
    /// Longest side of the preview in pixels; smaller sources are never enlarged.
    /// </summary>
    private const int PreviewMaxDimension = 2_400;
    /// <summary>
    /// Pin bounding box in output pixels; ValidateExportRequest uses it to keep the whole pin
    /// inside the output, and DrawPin builds the shape within it with the tip at the bottom centre.
    /// </summary>
    private const float PinWidth = 49f;
    private const float PinHeight = 55f;

    /// <summary>
    /// Returns the PNG preview bytes together with the full upright source width and height, not
    /// the preview's.
    /// </summary>
    public MapEditorSource LoadSource(string sourcePath)
    {
        using SKBitmap sourceBitmap = SkiaOrientedImageDecoder.Decode(sourcePath);

        // Scale is capped at 1, so only larger images shrink: a 4800x3200 source gives 2400 / 4800
        // = 0.5 and a 2400x1600 preview, while a 1000x800 source keeps scale 1.
        double scale = Math.Min(1.0, PreviewMaxDimension /
            (double)Math.Max(sourceBitmap.Width, sourceBitmap.Height));
        // The floor keeps each side at least one pixel: a 10000x2 source scales by 0.24, so its
        // height of 0.48 rounds to 0 and is lifted to 1.
        int previewWidth = Math.Max(1, (int)Math.Round(sourceBitmap.Width * scale));
        int previewHeight = Math.Max(1, (int)Math.Round(sourceBitmap.Height * scale));

        using var surface = SKSurface.Create(new SKImageInfo(
            previewWidth,
            previewHeight,
            SKColorType.Rgba8888,
            SKAlphaType.Premul)) ??
            throw new InvalidOperationException("Could not create the map preview surface.");

        surface.Canvas.Clear(SKColors.Transparent);
        using var paint = new SKPaint { IsAntialias = true };
        // The destination rectangle alone stretches the whole bitmap to the preview size.
        surface.Canvas.DrawBitmap(
            sourceBitmap,
            new SKRect(0, 0, previewWidth, previewHeight),
            new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear),
            paint);

        using SKImage image = surface.Snapshot();
        using SKData encoded = image.Encode(SKEncodedImageFormat.Png, 95) ??
            throw new InvalidOperationException("Could not encode the map preview.");

        return new MapEditorSource(
            encoded.ToArray(),
            sourceBitmap.Width,
            sourceBitmap.Height);
    }

    /// <summary>
    /// Nothing is written if validation, decoding or the bounds check fails; the destination file
    /// is created only after encoding succeeds.
    /// </summary>
    public void Export(MapCropExportRequest request)
    {
        ValidateExportRequest(request);
        using var source = SkiaOrientedImageDecoder.Decode(request.SourcePath);
        // Crop values are upright-image pixels, narrowed to float for SkiaSharp.
        var sourceRect = new SKRect(
            (float)request.SourceX,
            (float)request.SourceY,
            (float)(request.SourceX + request.SourceWidth),
            (float)(request.SourceY + request.SourceHeight));

        // Contains requires the whole crop to lie inside the decoded image, so this check has to
        // follow decoding; negative origins also fail here.
        if (!new SKRect(0, 0, source.Width, source.Height).Contains(sourceRect))
            throw new InvalidOperationException("The crop extends outside the source image.");

        using var surface = SKSurface.Create(new SKImageInfo(
            MapExportContract.OutputWidth,
            MapExportContract.OutputHeight,
            SKColorType.Rgba8888,
            SKAlphaType.Premul)) ??
            throw new InvalidOperationException("Could not create the map export surface.");

        SKCanvas canvas = surface.Canvas;
        canvas.Clear(SKColors.Transparent);
        using var paint = new SKPaint { IsAntialias = true };
        // The crop is stretched to the fixed output size whatever its aspect ratio, so a crop
        // shaped differently from the output is distorted.
        canvas.DrawBitmap(
            source,
            sourceRect,
            new SKRect(
                0,
                0,
                MapExportContract.OutputWidth,
                MapExportContract.OutputHeight),
            new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear),
            paint);

        // Drawn after the map so the pin sits on top; PinX and PinY are the top-left corner of the
        // pin box in output pixels.
        if (request.PinVisible)
            DrawPin(canvas, (float)request.PinX, (float)request.PinY);

        using SKImage image = surface.Snapshot();
        // Any destination extension other than .png, including none, gets JPEG encoding.
        SKEncodedImageFormat format = Path.GetExtension(request.DestinationPath)
            .Equals(".png", StringComparison.OrdinalIgnoreCase)
                ? SKEncodedImageFormat.Png
                : SKEncodedImageFormat.Jpeg;
        using SKData encoded = image.Encode(format, format == SKEncodedImageFormat.Jpeg ? 95 : 100) ??
            throw new InvalidOperationException("Could not encode the edited map.");

        // CreateNew throws if a file appeared after the validation check, so an existing file is
        // never replaced.
        using var destination = new FileStream(
            request.DestinationPath,
            FileMode.CreateNew,
            FileAccess.Write,
            FileShare.None);
        encoded.SaveTo(destination);
    }

    /// <summary>
    /// Settles only what the request alone can: source presence, a distinct and not yet existing
    /// destination, a positive crop size, and a pin fully inside the output. The crop's fit in the
    /// image is checked in Export after decoding.
    /// </summary>
    private static void ValidateExportRequest(MapCropExportRequest request)
    {
        if (string.IsNullOrWhiteSpace(request.SourcePath) || !File.Exists(request.SourcePath))
            throw new FileNotFoundException("The source image is no longer available.", request.SourcePath);
        if (string.IsNullOrWhiteSpace(request.DestinationPath))
            throw new ArgumentException("A destination path is required.", nameof(request));
        // Full paths are compared ignoring case, so a relative path or different casing of the
        // source is still rejected.
        if (Path.GetFullPath(request.SourcePath).Equals(
            Path.GetFullPath(request.DestinationPath),
            StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException("The source image cannot be overwritten.");
        if (File.Exists(request.DestinationPath))
            throw new IOException("A file with that name already exists. Enter a new file name.");

        if (request.SourceWidth <= 0 || request.SourceHeight <= 0)
            throw new ArgumentOutOfRangeException(nameof(request), "The crop dimensions must be positive.");
        // With an output width of 1000, PinX 951 passes since 951 + 49 = 1000, while 952 fails.
        if (request.PinVisible &&
            (request.PinX < 0 || request.PinY < 0 ||
             request.PinX + PinWidth > MapExportContract.OutputWidth ||
             request.PinY + PinHeight > MapExportContract.OutputHeight))
        {
            throw new InvalidOperationException("The map pin must remain inside the crop.");
        }
    }

    /// <summary>
    /// Builds a teardrop from four cubic curves, from the top centre down the left side to the tip
    /// at the bottom centre and back up the right. It fills the shape, then adds a darker filled
    /// circle of radius 7 centred 20 pixels below the top.
    /// </summary>
    private static void DrawPin(SKCanvas canvas, float x, float y)
    {
        using var path = new SKPathBuilder();
        path.MoveTo(x + 24.5f, y);
        path.CubicTo(x + 8, y, x, y + 11, x, y + 24);
        path.CubicTo(x, y + 36, x + 24.5f, y + PinHeight, x + 24.5f, y + PinHeight);
        path.CubicTo(x + 24.5f, y + PinHeight, x + PinWidth, y + 36, x + PinWidth, y + 24);
        path.CubicTo(x + PinWidth, y + 11, x + PinWidth - 8, y, x + 24.5f, y);
        path.Close();

        // Detach turns the builder's contents into an SKPath that can be drawn.
        using var pinPath = path.Detach();
        using var paint = new SKPaint { Color = new SKColor(248, 79, 67), IsAntialias = true, Style = SKPaintStyle.Fill };
        canvas.DrawPath(pinPath, paint);
        using var innerPaint = new SKPaint { Color = new SKColor(139, 53, 45), IsAntialias = true, Style = SKPaintStyle.Fill };
        canvas.DrawCircle(x + 24.5f, y + 20, 7, innerPaint);
    }
}
