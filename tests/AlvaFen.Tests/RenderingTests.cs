/*
 * Covers the Skia-based renderers and the helpers around them: render file naming, the map and
 * photo crop editors, the slideshow exporter, and the factory that turns slideshow items and
 * catalog, context and metadata lookups into a render-library publish request. Source images come
 * from TestFiles, which draws the left half red and the right half blue, so the tests check where
 * the image landed by sampling pixel colours in the output. The refusal tests also pin down which
 * exception type each bad input raises. The last tests check that the nearest-place map lookup
 * walks up the chain of parent locations and gives up on a cycle.
 */
using AlvaFen.Core;
using AlvaFen.Core.Context;
using AlvaFen.Core.RenderLibrary;
using AlvaFen.Core.Slideshow;
using AlvaFen.Rendering;
using SkiaSharp;

namespace AlvaFen.Tests;

public class RenderingTests : TestFiles
{
    /// <summary>
    /// A 480x270 canvas named wide-1080, small enough for direct pixel checks.
    /// </summary>
    private static readonly RenderCanvasSize Wide = new("wide-1080", 480, 270);

    [Fact]
    public void RenderFileNamesAreBuiltAndSanitised()
    {
        // The source extension is dropped, the profile name is appended with its hyphen turned
        // into an underscore, and the result always ends in .jpg. A stem that is blank after
        // trimming falls back to "teltemex-render".
        Assert.Equal("IMG_1_wide_1080.jpg", RenderFileName.DefaultFor("IMG_1.jpeg", Wide));
        Assert.Equal("teltemex-render_tall_1920.jpg", RenderFileName.DefaultFor(" .png", new("tall-1920", 1080, 1920)));
        // The name is trimmed, the inner tab becomes an underscore and the extension is forced to
        // .jpg. A blank name, or one that is only spaces and dots before the extension, gives
        // null.
        Assert.Equal("Summer_trip.jpg", RenderFileName.NormalizeJpeg(" Summer\ttrip.png "));
        Assert.Null(RenderFileName.NormalizeJpeg("   "));
        Assert.Null(RenderFileName.NormalizeJpeg(" . .png"));
    }

    [Fact]
    public void MapEditorPreviewsAndExportsA500SquareWithPin()
    {
        string source = Image("map.png", 800, 600);
        var editor = new SkiaMapEditorRenderer();
        // The preview PNG keeps the full 800x600 source size.
        MapEditorSource loaded = editor.LoadSource(source);
        using (var preview = SKBitmap.Decode(loaded.PreviewPngBytes))
            Assert.Equal((800, 600, 800, 600), (preview.Width, preview.Height, loaded.SourceWidth, loaded.SourceHeight));

        string output = Path.Combine(Folder, "crop.png");
        // The arguments are a 400x400 crop at source point (200,100), with the pin turned on at
        // (300,100). The crop spans source x 200 to 600 and the red half ends at 400, so on a 500
        // square the left 250 columns are red and the rest blue; hence x 100 is red and x 400 is
        // blue.
        editor.Export(new(source, output, 200, 100, 400, 400, true, 300, 100));
        using var exported = Decode(output);
        Assert.True(MapExportContract.IsExactMapSize(exported.Width, exported.Height));
        Assert.Equal(SKColors.Red, exported.GetPixel(100, 400));
        Assert.Equal(SKColors.Blue, exported.GetPixel(400, 400));
        // An exact colour is also required at this one point.
        Assert.Equal(new SKColor(139, 53, 45), exported.GetPixel(324, 120));
    }

    [Fact]
    public void MapEditorRefusesACropOrPinOutsideItsBounds()
    {
        string source = Image("map.png", 800, 600);
        var editor = new SkiaMapEditorRenderer();
        // A crop from x 500 to 900 runs past the 800-pixel width and is refused. A pin at x 452
        // lies outside a 400-wide crop and is refused too.
        Assert.Throws<InvalidOperationException>(() =>
            editor.Export(new(source, Path.Combine(Folder, "a.png"), 500, 300, 400, 400, false, 0, 0)));
        Assert.Throws<InvalidOperationException>(() =>
            editor.Export(new(source, Path.Combine(Folder, "b.png"), 0, 0, 400, 400, true, 452, 0)));
        // Both sides must match exactly; being one pixel short fails.
        Assert.False(MapExportContract.IsExactMapSize(500, 499));
    }

    [Fact]
    public void PhotoEditorPreviewsAndExportsACropAtTheChosenSize()
    {
        string source = Image("photo.jpg", 1000, 800);
        var editor = new SkiaPhotoEditorRenderer();
        PhotoEditorSource loaded = editor.LoadSource(source);
        Assert.Equal((1000, 800), (loaded.SourceWidth, loaded.SourceHeight));

        string output = Path.Combine(Folder, "edit.jpg");
        // The crop covers source x 400 to 600, and red ends at 500, so half the crop is red. At
        // 1080 wide that is x 0 to 540 red and 540 to 1080 blue, which the samples at 100 and 1000
        // check.
        editor.Export(new(source, output, 400, 0, 200, 400, PhotoEditorOrientation.Portrait, 1080, 2160));
        using var exported = Decode(output);
        Assert.Equal((1080, 2160), (exported.Width, exported.Height));
        Assert.True(exported.GetPixel(100, 1000).Red > 200);
        Assert.True(exported.GetPixel(1000, 1000).Blue > 200);
        // The export copies the source's write time onto the output.
        Assert.Equal(File.GetLastWriteTimeUtc(source), File.GetLastWriteTimeUtc(output));

        // A frame that runs past the image keeps the image at the frame's scale, not stretched.
        string past = Path.Combine(Folder, "past.jpg");
        // The frame spans x -200 to 200 at a scale of 1, so output columns 0 to 200 have no image
        // and are dark, while 200 to 400 show source columns 0 to 200, which are red.
        editor.Export(new(source, past, -200, 0, 400, 400, PhotoEditorOrientation.Landscape, 400, 400));
        using var pastExported = Decode(past);
        Assert.True(pastExported.GetPixel(100, 200).Red < 50);
        Assert.True(pastExported.GetPixel(300, 200).Red > 200);
    }

    [Fact]
    public void PhotoEditorRefusesWrongExtensionOversizeAndAnEmptyFrame()
    {
        string source = Image("photo.png", 400, 300);
        var editor = new SkiaPhotoEditorRenderer();
        // Builds a 100x100 frame at the given x on the 400x300 PNG, with the given output width
        // and a height of 100.
        PhotoCropExportRequest Request(string name, double x, int width) =>
            new(source, Path.Combine(Folder, name), x, 0, 100, 100, PhotoEditorOrientation.Portrait, width, 100);

        // A .jpg output from a .png source is refused, and a width of 2161 is out of range even
        // though 2160 was accepted above. A frame at x 400 lies wholly outside the 400-wide image.
        Assert.Throws<InvalidOperationException>(() => editor.Export(Request("a.jpg", 0, 100)));
        Assert.Throws<ArgumentOutOfRangeException>(() => editor.Export(Request("b.png", 0, 2161)));
        Assert.Throws<InvalidOperationException>(() => editor.Export(Request("c.png", 400, 100)));
        // No single-letter file was written, so every refusal happens before any output exists.
        Assert.Empty(Directory.GetFiles(Folder, "?.*"));
    }

    [Fact]
    public void SlideshowExporterRendersEachStillWithItsCaptionIntoANewFolder()
    {
        // At +02:00 this is 10:00 UTC, which is what the output's write time must equal.
        var captured = new DateTimeOffset(2024, 6, 1, 12, 0, 0, TimeSpan.FromHours(2));
        var items = new[]
        {
            Item("a.jpg", Image("a.jpg", 300, 300), captured),
            Item("b.jpg", Image("b.png", 200, 400), null) with { MapImageLoader = () => ImageBytes(50, 50) },
        };
        var completed = new List<int>();

        // The folder name " Summer " is trimmed to "Summer". The callback receives 1 and then 2,
        // one call per finished item.
        var result = new SlideshowExporter(new TeltemexSkiaRenderer()).Export(Folder, " Summer ", items, itemCompleted: completed.Add);

        Assert.Equal(Path.Combine(Folder, "Summer"), result.OutputDirectory);
        Assert.Equal([1, 2], completed);
        // The first still's write time is its capture time in UTC.
        Assert.Equal(captured.UtcDateTime, File.GetLastWriteTimeUtc(result.OutputFiles[0]));
        foreach (string file in result.OutputFiles)
        {
            using var codec = SKCodec.Create(file);
            // Every still is a JPEG at the canvas size, whether its source was 300x300 or 200x400.
            Assert.Equal((SKEncodedImageFormat.Jpeg, 480, 270), (codec.EncodedFormat, codec.Info.Width, codec.Info.Height));
            using var still = Decode(file);
            // The top samples show red on the left and blue on the right. The sample near the
            // bottom edge must not be strong red, so the photo's red is not what is drawn there.
            Assert.True(still.GetPixel(60, 100).Red > 200);
            Assert.True(still.GetPixel(420, 100).Blue > 200);
            Assert.True(still.GetPixel(60, 260).Red < 150);
        }
    }

    [Fact]
    public void SlideshowExporterRefusesNoItemsRepeatedNamesAnExistingFolderAndAnUnreadableSource()
    {
        var exporter = new SlideshowExporter(new TeltemexSkiaRenderer());
        string photo = Image("a.jpg", 100, 100);
        // No items gives InvalidOperationException, and so do file names that differ only in case.
        // An existing output folder gives IOException, and an undecodable source gives
        // InvalidDataException.
        Assert.Throws<InvalidOperationException>(() => exporter.Export(Folder, "show", []));
        Assert.Throws<InvalidOperationException>(() =>
            exporter.Export(Folder, "show", [Item("x.jpg", photo, null), Item("X.JPG", photo, null)]));
        Directory.CreateDirectory(Path.Combine(Folder, "taken"));
        Assert.Throws<IOException>(() => exporter.Export(Folder, "taken", [Item("x.jpg", photo, null)]));

        string broken = Path.Combine(Folder, "broken.jpg");
        File.WriteAllText(broken, "not an image");
        Assert.Throws<InvalidDataException>(() => exporter.Export(Folder, "show", [Item("x.jpg", broken, null)]));
    }

    [Fact]
    public void RequestFactoryBuildsPublishMediaWithTheNearestPlaceMap()
    {
        Guid asset = Guid.NewGuid(), source = Guid.NewGuid(), mapId = Guid.NewGuid();
        // Only the country has a map; the city has none but names the country as its parent.
        var country = new LocationContextItem(Guid.NewGuid(), "Norway", "country", mapId);
        var city = new LocationContextItem(Guid.NewGuid(), "Oslo", "city", null, country.LocationId);
        var tag = new TagContextItem(Guid.NewGuid(), "Beach");
        var person = new PersonContextItem(Guid.NewGuid(), "Ada", null, null);
        byte[] mapBytes = ImageBytes(10, 10);
        // Maps are supplied as bytes keyed by map id.
        var context = new MemoryContextSnapshot([country, city], [person], [], [tag], new Dictionary<Guid, byte[]> { [mapId] = mapBytes });
        // The relative path uses backslashes; the expected relative folder below is "Trips/2024",
        // with forward slashes and without the file name.
        var catalog = new SlideshowMediaCatalogItem(asset, source, "a.jpg", @"Trips\2024\a.jpg", DateTimeOffset.UnixEpoch, null);
        var metadata = new MediaMetadataIndexItem(asset, [city.LocationId], [], [person.PersonId], [tag.TagId]);
        var item = Item("a.jpg", "/photos/a.jpg", null) with { MediaAssetId = asset };
        var profile = new RenderLibraryProfile("wide-1080", 1920, 1080, ".jpg");

        // This overload finds each item's catalog entry and metadata by its media asset id.
        var request = SlideshowRenderLibraryRequestFactory.Create(Guid.NewGuid(), profile, [item],
            new Dictionary<Guid, SlideshowMediaCatalogItem> { [asset] = catalog }, context,
            new Dictionary<Guid, MediaMetadataIndexItem> { [asset] = metadata });

        var media = Assert.Single(request.Media);
        Assert.Equal([profile], request.Profiles);
        // The source path comes from the render item ("/photos/a.jpg"), not from the catalog's
        // relative path.
        Assert.Equal((asset, source, "/photos/a.jpg", "Trips/2024", DateTimeOffset.UnixEpoch),
            (media.MediaAssetId, media.SourceStorageSourceId, media.SourcePath, media.SourceRelativeFolder, media.CaptureTimestamp));
        Assert.Equal([new(city.LocationId, "Oslo")], media.Locations);
        Assert.Equal([new(person.PersonId, "Ada")], media.People);
        Assert.Equal([new(tag.TagId, "Beach")], media.Tags);
        // The city has no map, so the country's map id and bytes are used.
        Assert.Equal((mapId, mapBytes), (media.MapVisualAssetId, media.MapImageBytes));
    }

    [Fact]
    public void RequestFactoryRefusesMismatchedIdentitiesAndMissingMetadata()
    {
        Guid asset = Guid.NewGuid(), tenant = Guid.NewGuid();
        var profile = new RenderLibraryProfile("wide-1080", 1920, 1080, ".jpg");
        var context = new MemoryContextSnapshot([], [], [], [], new Dictionary<Guid, byte[]>());
        var item = Item("a.jpg", "/a.jpg", null) with { MediaAssetId = asset };
        var catalog = new SlideshowMediaCatalogItem(asset, Guid.NewGuid(), "a.jpg", "a.jpg", null, null);

        // Metadata for a different asset gives ArgumentException; a missing metadata entry in the
        // dictionary overload gives InvalidOperationException.
        Assert.Throws<ArgumentException>(() => SlideshowRenderLibraryRequestFactory.Create(tenant, profile, item, catalog, context,
            new MediaMetadataIndexItem(Guid.NewGuid(), [], [], [], [])));
        Assert.Throws<InvalidOperationException>(() => SlideshowRenderLibraryRequestFactory.Create(tenant, profile, [item],
            new Dictionary<Guid, SlideshowMediaCatalogItem> { [asset] = catalog }, context, new Dictionary<Guid, MediaMetadataIndexItem>()));
        // A null location resolves to no map.
        Assert.Null(RenderMapResolver.ResolveNearest(null, context));
    }

    [Fact]
    public void MapResolverStopsAtALoop()
    {
        Guid first = Guid.NewGuid(), second = Guid.NewGuid();
        // A's parent is B and B's parent is A, and neither has a map. The lookup returns null
        // instead of looping forever.
        var context = new MemoryContextSnapshot(
            [new(first, "A", "place", null, second), new(second, "B", "place", null, first)], [], [], [],
            new Dictionary<Guid, byte[]>());
        Assert.Null(RenderMapResolver.ResolveNearest(context.Locations[0], context));
    }

    /// <summary>
    /// Every item uses the same wide render request, varying only its source path, file name and
    /// capture time.
    /// </summary>
    private static SlideshowRenderItem Item(string fileName, string sourcePath, DateTimeOffset? captured) => new(
        new TeltemexRenderRequest(Wide, sourcePath, "2024", "Oslo", ["Midsummer"], ["Ada"], [], null),
        fileName, captured);
}
