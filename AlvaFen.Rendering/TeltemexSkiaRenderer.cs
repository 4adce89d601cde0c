/*
 * Each request runs through RenderToFile, which draws three layers in order on a surface the size
 * of its canvas: the source photo, the map picture, and the caption band from DrawCaption. Each
 * layer covers the ones before it. The map size, margins, font size and padding all derive from
 * one unit, a hundredth of the canvas's shorter side, so the layout scales with the canvas.
 */
using SkiaSharp;

namespace AlvaFen.Rendering;

public sealed record TeltemexRenderFileRequest(TeltemexRenderRequest Request, string OutputPath);

public interface ITeltemexImageRenderer
{
    void RenderToFiles(IReadOnlyList<TeltemexRenderFileRequest> requests);
}

/// <summary>
/// Renders a still: the upright photo covering the canvas, a caption band with the year, place and
/// names, and the map picture in a corner. Written as JPEG, quality 90, 4:4:4 chroma.
/// </summary>
public sealed class TeltemexSkiaRenderer : ITeltemexImageRenderer
{
    public void RenderToFiles(IReadOnlyList<TeltemexRenderFileRequest> requests)
    {
        // Requests run in order; an exception stops the loop and leaves files already written in
        // place.
        foreach (var request in requests)
            RenderToFile(request.Request, request.OutputPath);
    }

    public void RenderToFile(TeltemexRenderRequest request, string outputPath)
    {
        using SKBitmap source = SkiaOrientedImageDecoder.Decode(request.SourcePath);
        int width = request.CanvasSize.Width, height = request.CanvasSize.Height;
        // SKSurface.Create gives null when the surface can't be made, hence the throw.
        using var surface = SKSurface.Create(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul)) ??
            throw new InvalidOperationException("Could not create the render surface.");
        SKCanvas canvas = surface.Canvas;
        canvas.Clear(SKColors.Black);
        using var paint = new SKPaint { IsAntialias = true };

        // Scaled to cover the canvas and centred, so the overflow is cropped evenly on both sides.
        float scale = Math.Max(width / (float)source.Width, height / (float)source.Height);
        // Example: a 4000 x 3000 source on a 1920 x 1080 canvas scales by max(0.48, 0.36) = 0.48
        // to 1920 x 1440, drawn at y = -180, so 180 pixels are cut from top and bottom.
        float drawWidth = source.Width * scale, drawHeight = source.Height * scale;
        var sampling = new SKSamplingOptions(SKCubicResampler.Mitchell);
        canvas.DrawBitmap(source, new SKRect(0, 0, source.Width, source.Height),
            SKRect.Create((width - drawWidth) / 2, (height - drawHeight) / 2, drawWidth, drawHeight), sampling, paint);

        // For 1920 x 1080, unit is 10.8, so the map is 259.2 pixels square, inset 32.4 from the
        // top and right edges.
        float unit = Math.Min(width, height) / 100f;
        // Map bytes that SKBitmap.Decode can't read give null, and the map is left out without an
        // error.
        if (request.MapImageBytes is { Length: > 0 } && SKBitmap.Decode(request.MapImageBytes) is { } map)
        {
            using (map)
            {
                float side = unit * 24;
                canvas.DrawBitmap(map, new SKRect(0, 0, map.Width, map.Height),
                    SKRect.Create(width - side - unit * 3, unit * 3, side, side), sampling, paint);
            }
        }

        DrawCaption(canvas, request, width, height, unit);

        using SKImage image = surface.Snapshot();
        using SKPixmap pixels = image.PeekPixels();
        using SKData encoded = pixels.Encode(new SKJpegEncoderOptions(
            90, SKJpegEncoderDownsample.Downsample444, SKJpegEncoderAlphaOption.Ignore)) ??
            throw new InvalidOperationException("Could not encode the rendered image.");
        using var destination = File.Create(outputPath);
        encoded.SaveTo(destination);
    }

    private static void DrawCaption(SKCanvas canvas, TeltemexRenderRequest request, int width, int height, float unit)
    {
        // Year and place share the first line; empty parts and empty lines are dropped, so the
        // remaining lines close up.
        string[] lines = new[]
        {
            string.Join(" · ", new[] { request.CaptureYear, request.LocationName }.Where(part => !string.IsNullOrWhiteSpace(part))),
            string.Join(", ", request.EventNames.Where(name => !string.IsNullOrWhiteSpace(name))),
            string.Join(", ", request.PersonNames.Where(name => !string.IsNullOrWhiteSpace(name))),
            string.Join(", ", request.TagNames.Where(name => !string.IsNullOrWhiteSpace(name))),
        }.Where(line => line.Length > 0).ToArray();
        if (lines.Length == 0)
            return;

        using var font = new SKFont(SKTypeface.Default, unit * 4.5f);
        float lineHeight = font.Spacing, padding = unit * 3;
        // The band holds every line plus padding above and below; at 1920 x 1080 with two lines,
        // top is 1080 - 64.8 - 2 x font.Spacing.
        float top = height - padding * 2 - lineHeight * lines.Length;
        using var band = new SKPaint { Color = new SKColor(0, 0, 0, 150) };
        canvas.DrawRect(new SKRect(0, top, width, height), band);
        using var text = new SKPaint { Color = SKColors.White, IsAntialias = true };
        // Ascent is negative in Skia, so subtracting it lowers the first baseline by the text's
        // height above it, keeping that line inside the padding.
        for (int index = 0; index < lines.Length; index++)
            canvas.DrawText(lines[index], padding, top + padding - font.Metrics.Ascent + lineHeight * index, SKTextAlign.Left, font, text);
    }
}
