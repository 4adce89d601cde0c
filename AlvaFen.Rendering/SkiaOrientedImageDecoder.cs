/*
 * Decodes an image file into an RGBA premultiplied bitmap and, when the file records a non-default
 * origin, redraws it upright into a new bitmap. Decode reads the pixels, sizes the upright copy
 * with SwapsDimensions and maps the stored pixels onto it with OrientationMatrix, then disposes
 * the stored bitmap. The caller owns the returned bitmap and must dispose it.
 */
using SkiaSharp;

namespace AlvaFen.Rendering;

internal static class SkiaOrientedImageDecoder
{
    public static SKBitmap Decode(string sourcePath)
    {
        using var stream = File.OpenRead(sourcePath);
        using SKCodec codec = SKCodec.Create(stream) ??
            throw new InvalidDataException("The selected file is not a readable image.");

        var info = new SKImageInfo(
            codec.Info.Width,
            codec.Info.Height,
            SKColorType.Rgba8888,
            SKAlphaType.Premul);
        var sourceBitmap = new SKBitmap(info);
        // IncompleteInput is accepted, so a truncated file still yields whatever rows were
        // decoded.
        SKCodecResult result = codec.GetPixels(info, sourceBitmap.GetPixels());
        if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
        {
            // The bitmap is released here because it never reaches the caller on this path.
            sourceBitmap.Dispose();
            throw new InvalidDataException($"The selected image could not be decoded ({result}).");
        }

        SKEncodedOrigin origin = codec.EncodedOrigin;
        // The usual upright case returns the decoded bitmap without a copy.
        if (origin == SKEncodedOrigin.TopLeft)
            return sourceBitmap;

        // The four origins that turn the image a quarter turn swap width and height; a 4000x3000
        // stored image with RightTop becomes 3000x4000.
        bool swaps = SwapsDimensions(origin);
        var oriented = new SKBitmap(
            swaps ? sourceBitmap.Height : sourceBitmap.Width,
            swaps ? sourceBitmap.Width : sourceBitmap.Height,
            SKColorType.Rgba8888,
            SKAlphaType.Premul);

        // Disposes the stored bitmap once drawing ends, while the upright copy is returned.
        using (sourceBitmap)
        {
            using var canvas = new SKCanvas(oriented);
            using var paint = new SKPaint { IsAntialias = true };
            canvas.Clear(SKColors.Transparent);
            canvas.SetMatrix(OrientationMatrix(origin, sourceBitmap.Width, sourceBitmap.Height));
            canvas.DrawBitmap(
                sourceBitmap,
                new SKRect(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                new SKSamplingOptions(SKFilterMode.Linear),
                paint);
            canvas.Flush();
        }
        return oriented;
    }

    internal static bool SwapsDimensions(SKEncodedOrigin origin) =>
        origin is SKEncodedOrigin.LeftTop or SKEncodedOrigin.RightTop
            or SKEncodedOrigin.RightBottom or SKEncodedOrigin.LeftBottom;

    /// <summary>
    /// Each matrix maps stored pixel positions to upright ones. For RightTop on a 4000x3000 stored
    /// image, (x, y) goes to (3000 - y, x), so the stored top-left corner lands at the upright
    /// top-right (3000, 0).
    /// </summary>
    internal static SKMatrix OrientationMatrix(SKEncodedOrigin origin, int width, int height) =>
        origin switch
        {
            SKEncodedOrigin.TopRight => Matrix(-1, 0, width, 0, 1, 0),
            SKEncodedOrigin.BottomRight => Matrix(-1, 0, width, 0, -1, height),
            SKEncodedOrigin.BottomLeft => Matrix(1, 0, 0, 0, -1, height),
            SKEncodedOrigin.LeftTop => Matrix(0, 1, 0, 1, 0, 0),
            SKEncodedOrigin.RightTop => Matrix(0, -1, height, 1, 0, 0),
            SKEncodedOrigin.RightBottom => Matrix(0, -1, height, -1, 0, width),
            SKEncodedOrigin.LeftBottom => Matrix(0, 1, 0, -1, 0, width),
            _ => SKMatrix.CreateIdentity()
        };

    /// <summary>
    /// Arguments follow SKMatrix's row-major order, with the last row fixed at 0, 0, 1 for an
    /// affine transform.
    /// </summary>
    private static SKMatrix Matrix(
        float scaleX,
        float skewX,
        float transX,
        float skewY,
        float scaleY,
        float transY) =>
        new(scaleX, skewX, transX, skewY, scaleY, transY, 0, 0, 1);
}
