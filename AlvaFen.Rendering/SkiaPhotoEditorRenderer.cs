/*
 * Makes PNG previews of JPG and PNG photos and exports a cropped, resized copy in the source's own
 * format, then copies the source's file times to it. Both paths check the path and extension
 * before decoding through SkiaOrientedImageDecoder, so crop values refer to the upright image.
 * Export clips the crop frame to the image and scales the visible part into an output of the
 * requested size. That size is capped per orientation. Export then writes a file that must not
 * exist yet.
 */
using AlvaFen.Core;
using SkiaSharp;

namespace AlvaFen.Rendering;

/// <summary>
/// Loads and exports supported photo edits through SkiaSharp.
/// </summary>
public sealed class SkiaPhotoEditorRenderer
{
    private const int PreviewMaxDimension = 2_400;

    /// <summary>
    /// Missing files and extensions other than .png, .jpg and .jpeg are rejected before the file is
    /// opened.
    /// </summary>
    public PhotoEditorSource LoadSource(string sourcePath)
    {
        ValidateSourcePath(sourcePath);
        ValidateSupportedFormat(sourcePath);
        using SKBitmap sourceBitmap = SkiaOrientedImageDecoder.Decode(sourcePath);
        // A 6000x4000 photo gives scale 2400 / 6000 = 0.4 and a 2400x1600 preview; smaller photos
        // keep their size.
        double scale = Math.Min(1.0, PreviewMaxDimension /
            (double)Math.Max(sourceBitmap.Width, sourceBitmap.Height));
        int previewWidth = Math.Max(1, (int)Math.Round(sourceBitmap.Width * scale));
        int previewHeight = Math.Max(1, (int)Math.Round(sourceBitmap.Height * scale));

        using var surface = SKSurface.Create(new SKImageInfo(
            previewWidth,
            previewHeight,
            SKColorType.Rgba8888,
            SKAlphaType.Premul)) ??
            throw new InvalidOperationException("Could not create the photo preview surface.");
        surface.Canvas.Clear(SKColors.Transparent);
        using var paint = new SKPaint { IsAntialias = true };
        // Mitchell cubic resampling is used both for this downscale and for the export.
        surface.Canvas.DrawBitmap(
            sourceBitmap,
            new SKRect(0, 0, previewWidth, previewHeight),
            new SKSamplingOptions(SKCubicResampler.Mitchell),
            paint);

        using SKImage image = surface.Snapshot();
        using SKData encoded = image.Encode(SKEncodedImageFormat.Png, 100) ??
            throw new InvalidOperationException("Could not encode the photo preview.");
        return new PhotoEditorSource(
            encoded.ToArray(),
            sourceBitmap.Width,
            sourceBitmap.Height);
    }

    /// <summary>
    /// The crop frame may run past the image; only the overlapping part is drawn, at its place in
    /// the frame, and the rest of the output stays transparent.
    /// </summary>
    public void Export(PhotoCropExportRequest request)
    {
        ValidateExportRequest(request);
        using var source = SkiaOrientedImageDecoder.Decode(request.SourcePath);
        // Only the part of the frame lying on the image is drawn; a frame from x -100 to 900 on an
        // 800-wide image becomes 0 to 800.
        var visibleSource = Intersect(
            new SKRect(
                (float)request.SourceX,
                (float)request.SourceY,
                (float)(request.SourceX + request.SourceWidth),
                (float)(request.SourceY + request.SourceHeight)),
            new SKRect(0f, 0f, source.Width, source.Height));
        // A frame wholly off the image gives Intersect a zero or negative width or height, which
        // is rejected rather than exported as a blank image.
        if (visibleSource.Width <= 0f || visibleSource.Height <= 0f)
            throw new InvalidOperationException("No image pixels are visible inside the crop frame.");

        using var surface = SKSurface.Create(new SKImageInfo(
            request.OutputWidth,
            request.OutputHeight,
            SKColorType.Rgba8888,
            SKAlphaType.Premul)) ??
            throw new InvalidOperationException("Could not create the photo export surface.");

        SKCanvas canvas = surface.Canvas;
        canvas.Clear(SKColors.Transparent);
        using var paint = new SKPaint { IsAntialias = true };
        // Separate horizontal and vertical scales map frame units to output pixels, so a frame
        // shaped differently from the output is stretched.
        double scaleX = request.OutputWidth / request.SourceWidth, scaleY = request.OutputHeight / request.SourceHeight;
        // The destination is the visible part's offset within the frame, scaled. Continuing the
        // example with a 1000-wide frame and a 500-pixel output (scale 0.5), the image spans
        // output x 50 to 450 and the first 50 columns stay transparent.
        canvas.DrawBitmap(
            source,
            visibleSource,
            new SKRect(
                (float)((visibleSource.Left - request.SourceX) * scaleX),
                (float)((visibleSource.Top - request.SourceY) * scaleY),
                (float)((visibleSource.Right - request.SourceX) * scaleX),
                (float)((visibleSource.Bottom - request.SourceY) * scaleY)),
            new SKSamplingOptions(SKCubicResampler.Mitchell),
            paint);

        using SKImage image = surface.Snapshot();
        // The format follows the source, which validation has already tied to the destination
        // extension.
        SKEncodedImageFormat format = OutputFormat(request.SourcePath);
        using SKData encoded = image.Encode(format, format == SKEncodedImageFormat.Jpeg ? 95 : 100) ??
            throw new InvalidOperationException("Could not encode the edited photo.");
        // CreateNew fails if a file appeared after validation. The stream is closed before
        // CopyTimestamps, so later writes cannot alter the copied times.
        using (var destination = new FileStream(
            request.DestinationPath,
            FileMode.CreateNew,
            FileAccess.Write,
            FileShare.None))
        {
            encoded.SaveTo(destination);
        }
        CopyTimestamps(request.SourcePath, request.DestinationPath);
    }

    /// <summary>
    /// All checks run before decoding, so a rejected request never reads image data.
    /// </summary>
    private static void ValidateExportRequest(PhotoCropExportRequest request)
    {
        ValidateSourcePath(request.SourcePath);
        ValidateSupportedFormat(request.SourcePath);
        if (string.IsNullOrWhiteSpace(request.DestinationPath))
            throw new ArgumentException("A destination path is required.", nameof(request));

        string sourcePath = Path.GetFullPath(request.SourcePath);
        string destinationPath = Path.GetFullPath(request.DestinationPath);
        // Full paths are compared ignoring case, so another spelling of the source path is still
        // caught.
        if (sourcePath.Equals(destinationPath, StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException("The source image cannot be overwritten.");
        if (File.Exists(destinationPath))
            throw new IOException("A file with that name already exists. Enter a new file name.");

        // A .jpeg source must be exported as .jpg and a .png source as .png; photo.jpeg to
        // copy.jpeg is rejected.
        string expectedExtension = Path.GetExtension(request.SourcePath)
            .Equals(".png", StringComparison.OrdinalIgnoreCase) ? ".png" : ".jpg";
        if (!Path.GetExtension(destinationPath).Equals(
            expectedExtension,
            StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException(
                $"The edited photo must use the {expectedExtension} format.");
        }

        // The origin may be negative because the frame may run past the image, but it must be
        // finite; the size must be finite and above zero, which also keeps the scale divisions
        // defined.
        if (!IsFinitePositive(request.SourceWidth) || !IsFinitePositive(request.SourceHeight) ||
            !double.IsFinite(request.SourceX) || !double.IsFinite(request.SourceY))
            throw new ArgumentOutOfRangeException(nameof(request), "Crop coordinates must be finite and positive.");

        // The allowed output size depends on the request's orientation.
        PhotoEditorSize maximumSize = PhotoEditorContract.MaximumSize(request.Orientation);
        if (request.OutputWidth <= 0 || request.OutputHeight <= 0 ||
            request.OutputWidth > maximumSize.Width ||
            request.OutputHeight > maximumSize.Height)
        {
            throw new ArgumentOutOfRangeException(
                nameof(request),
                "Output dimensions exceed the selected orientation.");
        }
    }

    private static void ValidateSourcePath(string sourcePath)
    {
        if (string.IsNullOrWhiteSpace(sourcePath) || !File.Exists(sourcePath))
            throw new FileNotFoundException("The source image is no longer available.", sourcePath);
    }

    /// <summary>
    /// Checks the extension only; the file's content is tested later by the decoder.
    /// </summary>
    private static void ValidateSupportedFormat(string path)
    {
        string extension = Path.GetExtension(path);
        if (!extension.Equals(".png", StringComparison.OrdinalIgnoreCase) &&
            !extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) &&
            !extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase))
        {
            throw new NotSupportedException("Only JPG, JPEG, and PNG images can be edited.");
        }
    }

    private static SKEncodedImageFormat OutputFormat(string sourcePath) =>
        Path.GetExtension(sourcePath).Equals(".png", StringComparison.OrdinalIgnoreCase)
            ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;

    /// <summary>
    /// Non-overlapping inputs give a rectangle with zero or negative width or height, which Export
    /// checks.
    /// </summary>
    private static SKRect Intersect(SKRect first, SKRect second) => new(
        Math.Max(first.Left, second.Left), Math.Max(first.Top, second.Top),
        Math.Min(first.Right, second.Right), Math.Min(first.Bottom, second.Bottom));

    private static bool IsFinitePositive(double value) =>
        double.IsFinite(value) && value > 0;

    /// <summary>
    /// The creation time is best effort: where it cannot be set, that step is skipped. A failure to
    /// set the last-write time still throws, after the file has been written.
    /// </summary>
    private static void CopyTimestamps(string sourcePath, string destinationPath)
    {
        DateTime creationTimeUtc = File.GetCreationTimeUtc(sourcePath);
        DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(sourcePath);
        try
        {
            File.SetCreationTimeUtc(destinationPath, creationTimeUtc);
        }
        catch (Exception exception)
            when (exception is PlatformNotSupportedException or IOException
                or UnauthorizedAccessException)
        {
        }
        File.SetLastWriteTimeUtc(destinationPath, lastWriteTimeUtc);
    }
}
