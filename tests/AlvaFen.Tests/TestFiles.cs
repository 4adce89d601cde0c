using SkiaSharp;

namespace AlvaFen.Tests;

/// <summary>
/// A temporary folder per test, with images drawn in it.
/// </summary>
public abstract class TestFiles : IDisposable
{
    protected string Folder { get; } = Directory.CreateTempSubdirectory("alvafen-tests-").FullName;

    /// <summary>
    /// A left half red and right half blue picture, as PNG or JPEG by the name's extension.
    /// </summary>
    protected string Image(string name, int width, int height)
    {
        string path = Path.Combine(Folder, name);
        File.WriteAllBytes(path, ImageBytes(width, height,
            name.EndsWith(".png") ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg));
        return path;
    }

    protected static byte[] ImageBytes(int width, int height, SKEncodedImageFormat format = SKEncodedImageFormat.Png)
    {
        using var bitmap = new SKBitmap(width, height);
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.Blue);
            using var red = new SKPaint { Color = SKColors.Red };
            canvas.DrawRect(0, 0, width / 2f, height, red);
        }
        return bitmap.Encode(format, 95).ToArray();
    }

    protected static SKBitmap Decode(string path) =>
        SKBitmap.Decode(path) ?? throw new InvalidDataException(path);

    public void Dispose() => Directory.Delete(Folder, recursive: true);
}
