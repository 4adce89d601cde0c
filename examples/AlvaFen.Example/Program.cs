// Exports a photo crop, a map crop and a slideshow from one photo, then publishes it to a Render
// Library folder twice, through the stand-ins in stubs/ for the database and the cloud folder.
using AlvaFen.Core;
using AlvaFen.Core.Context;
using AlvaFen.Core.Media;
using AlvaFen.Core.RenderLibrary;
using AlvaFen.Core.Slideshow;
using AlvaFen.Rendering;
using AlvaFen.Stubs;

// Exit code 2 marks wrong usage, 1 a caught file or data error, and 0 success.
if (args.Length != 2)
{
    Console.Error.WriteLine("usage: dotnet run --project examples/AlvaFen.Example -- <photo.jpg or .png> <output folder>");
    return 2;
}

// CreateDirectory makes the output folder and any parents when missing, and returns it either way.
string photo = Path.GetFullPath(args[0]), output = Directory.CreateDirectory(args[1]).FullName;
try
{
    var photoEditor = new SkiaPhotoEditorRenderer();
    PhotoEditorSource source = photoEditor.LoadSource(photo);
    int width = source.SourceWidth, height = source.SourceHeight;
    Console.WriteLine($"{photo}: {width} x {height}");

    // The largest centred 16:9 frame, written at 1920 x 1080.
    double frameWidth = Math.Min(width, height * 16 / 9.0), frameHeight = frameWidth * 9 / 16;
    // A PNG source keeps PNG, case ignored; any other source is written as JPEG.
    string photoCrop = Path.Combine(output, "photo-crop" + (Path.GetExtension(photo).Equals(".png", StringComparison.OrdinalIgnoreCase) ? ".png" : ".jpg"));
    // Example: a 4000 x 3000 photo gives a 4000 x 2250 frame at y = 375; a 3000 x 4000 photo gives
    // 3000 x 1687.5 at y = 1156.25.
    photoEditor.Export(new(photo, photoCrop, (width - frameWidth) / 2, (height - frameHeight) / 2, frameWidth, frameHeight,
        PhotoEditorOrientation.Landscape, 1920, 1080));
    Console.WriteLine($"photo crop: {photoCrop}, 1920 x 1080");

    // The largest centred square, with the pin in the middle.
    int side = Math.Min(width, height);
    string mapCrop = Path.Combine(output, "map-crop.png");
    // The map crop is saved as PNG and read back below as the map picture of the place.
    new SkiaMapEditorRenderer().Export(new(photo, mapCrop, (width - side) / 2, (height - side) / 2, side, side, true, 226, 222));
    Console.WriteLine($"map crop: {mapCrop}, {MapExportContract.OutputWidth} x {MapExportContract.OutputHeight}");

    // The photo's last write time serves as its capture time, giving the caption year and the
    // catalog timestamp.
    var captured = new DateTimeOffset(File.GetLastWriteTimeUtc(photo));
    Guid asset = Guid.NewGuid(), storageSource = Guid.NewGuid(), place = Guid.NewGuid(), map = Guid.NewGuid();
    var canvases = new RenderCanvasSize[] { new("wide-1080", 1920, 1080), new("tall-1920", 1080, 1920) };
    // Both items share one asset id, so the slideshow gets one item per canvas size.
    var items = canvases.Select(canvas => new SlideshowRenderItem(
        new TeltemexRenderRequest(canvas, photo, captured.Year.ToString(), "Home", ["Example"], [], [], null),
        RenderFileName.DefaultFor(photo, canvas), captured, MediaAssetId: asset)).ToList();
    var slideshow = new SlideshowExporter(new TeltemexSkiaRenderer()).Export(output, "slideshow", items);
    foreach (var (file, canvas) in slideshow.OutputFiles.Zip(canvases))
        Console.WriteLine($"slideshow still: {file}, {canvas.Width} x {canvas.Height}");

    // The map crop's bytes are keyed by map, the id also given to the location place, so
    // RenderMapResolver can find a map for that location.
    var context = new MemoryContextSnapshot([new(place, "Home", "home", map)], [], [], [],
        new Dictionary<Guid, byte[]> { [map] = File.ReadAllBytes(mapCrop) });
    // Only the wide item is published. The catalog gives a null checksum, which
    // SlideshowMediaCatalogItem treats as unknown, and the metadata index assigns place to the
    // asset.
    var request = SlideshowRenderLibraryRequestFactory.Create(Guid.NewGuid(), new RenderLibraryProfile("wide-1080", 1920, 1080, ".jpg"), [items[0]],
        new Dictionary<Guid, SlideshowMediaCatalogItem> { [asset] = new(asset, storageSource, Path.GetFileName(photo), "Photos/" + Path.GetFileName(photo), captured, null) },
        context, new Dictionary<Guid, MediaMetadataIndexItem> { [asset] = new(asset, [place], [], [], []) });

    var store = new InMemoryRenderLibraryStore();
    // The one store fills every store argument, so whatever round 1 writes is there in round 2.
    var publisher = new RenderLibraryPublisher(new TeltemexSkiaRenderer(), store, store, store);
    var destination = new LocalFolderPublishDestination(Path.Combine(output, "render-library"), MediaSourceType.OneDrive);
    // Round 2 runs against round 1's record and file; RenderLibraryStatusPlanner rates an
    // unchanged hash whose output is present as UpToDate.
    for (int round = 1; round <= 2; round++)
    {
        foreach (var outcome in (await publisher.PublishAsync(request, destination)).Outcomes)
            Console.WriteLine($"publish {round}: {outcome.Kind} {Path.Combine(output, "render-library", outcome.Plan.RelativeOutputPath)}, " +
                $"{outcome.Plan.Profile.Width} x {outcome.Plan.Profile.Height}{(outcome.Error is null ? "" : ": " + outcome.Error)}");
    }
    return 0;
}
catch (Exception exception) when (exception is IOException or InvalidDataException or NotSupportedException or InvalidOperationException or UnauthorizedAccessException)
{
    // Exception types not listed are not caught and end the program unhandled.
    Console.Error.WriteLine($"error: {exception.Message}");
    return 1;
}
