/*
 * Runs RenderLibraryPublisher end to end, with a real Skia renderer, one in-memory store and a
 * local folder destination inside the test's temporary folder. Publishing renders each media item
 * once per profile, writes each output under the source id and relative folder, and records it in
 * the store. A later plan compares the request with those records and with the files on disk,
 * marking each output up to date, stale, missing or failed. Each test publishes first and then
 * plans or publishes again, so the order of calls within a test matters.
 */
using AlvaFen.Core.Media;
using AlvaFen.Core.RenderLibrary;
using AlvaFen.Rendering;
using AlvaFen.Stubs;

namespace AlvaFen.Tests;

public class PublishingTests : TestFiles
{
    /// <summary>
    /// The profile names end up in the output file names, for example a_wide-1080.jpg.
    /// </summary>
    private static readonly RenderLibraryProfile WideProfile = new("wide-1080", 480, 270, ".jpg");
    private static readonly RenderLibraryProfile TallProfile = new("tall-1920", 270, 480, ".jpg");
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with fresh ids and an empty
    /// store.
    /// </summary>
    private readonly Guid _tenant = Guid.NewGuid(), _source = Guid.NewGuid();
    private readonly InMemoryRenderLibraryStore _store = new();
    private readonly RenderLibraryPublisher _publisher;
    private readonly LocalFolderPublishDestination _destination;

    public PublishingTests()
    {
        // The same store instance is passed for all three store parameters, so records written
        // while publishing are the ones that planning reads.
        _publisher = new(new TeltemexSkiaRenderer(), _store, _store, _store);
        _destination = new(Path.Combine(Folder, "library"), MediaSourceType.OneDrive);
    }

    [Fact]
    public async Task PublishRendersEveryProfileThenSkipsWhatIsUpToDate()
    {
        var request = Request(Media("a.jpg"), Media("b.png"));

        var first = await _publisher.PublishAsync(request, _destination);

        // 2 media items times 2 profiles gives 4 outputs.
        Assert.Equal(4, first.PublishedCount);
        // The output path is library, then the source id as 32 hex digits with no dashes, then the
        // relative folder "Trips", then the file stem, an underscore and the profile name.
        string still = Path.Combine(Folder, "library", $"{_source:N}", "Trips", "a_wide-1080.jpg");
        using (var bitmap = Decode(still))
            Assert.Equal((480, 270), (bitmap.Width, bitmap.Height));
        // The output's write time is set to the media's capture time, here the Unix epoch.
        Assert.Equal(DateTimeOffset.UnixEpoch.UtcDateTime, File.GetLastWriteTimeUtc(still));
        Assert.All(await _publisher.PlanAsync(request, _destination), item => Assert.Equal(RenderLibraryPlanStatus.UpToDate, item.Status));
        // With nothing changed, the second publish skips all 4 outputs.
        Assert.Equal(4, (await _publisher.PublishAsync(request, _destination)).SkippedCount);
    }

    [Fact]
    public async Task ChangedContextPlansStaleAndADeletedOutputPlansMissing()
    {
        var media = Media("a.jpg");
        await _publisher.PublishAsync(Request(media), _destination);

        // Adding a person changes the context, so both profiles plan as Stale and both are
        // published again.
        var changed = Request(media with { People = [new(Guid.NewGuid(), "Ada")] });
        Assert.All(await _publisher.PlanAsync(changed, _destination), item => Assert.Equal(RenderLibraryPlanStatus.Stale, item.Status));
        Assert.Equal(2, (await _publisher.PublishAsync(changed, _destination)).PublishedCount);

        var plan = await _publisher.PlanAsync(changed, _destination);
        // Deletes the second planned output. Only that one then plans as Missing, which shows the
        // plan order is the same from call to call.
        File.Delete(Path.Combine(Folder, "library", plan[1].RelativeOutputPath));
        Assert.Equal([RenderLibraryPlanStatus.UpToDate, RenderLibraryPlanStatus.Missing],
            (await _publisher.PlanAsync(changed, _destination)).Select(item => item.Status));
    }

    [Fact]
    public async Task AnUndecodableImageFailsAndIsRecordedWhileTheOthersPublish()
    {
        // The broken item gets its own id, name and path so that it does not share outputs or
        // records with b.jpg.
        var broken = Media("a.jpg") with { MediaAssetId = Guid.NewGuid(), SourceFileName = "broken.jpg", SourcePath = Path.Combine(Folder, "broken.jpg") };
        File.WriteAllText(broken.SourcePath, "not an image");
        var request = Request(Media("b.jpg"), broken);

        var result = await _publisher.PublishAsync(request, _destination);

        // b.jpg publishes 2 outputs and the broken image fails once per profile; a failed item
        // does not stop the others.
        Assert.Equal((2, 2), (result.PublishedCount, result.FailedCount));
        Assert.All(result.Outcomes.Where(outcome => outcome.Plan.MediaAssetId == broken.MediaAssetId),
            outcome => Assert.Equal(RenderLibraryPublishOutcomeKind.Failed, outcome.Kind));
        // Each failed record in the store keeps the Failed status and a non-null error.
        Assert.All(await _store.ListForMediaAsync(_tenant, [broken.MediaAssetId]),
            record => Assert.Equal((RenderLibraryStoredStatus.Failed, false), (record.Status, record.Error is null)));
        // A stored failure appears as Failed in the next plan.
        Assert.Contains(RenderLibraryPlanStatus.Failed, (await _publisher.PlanAsync(request, _destination)).Select(item => item.Status));
    }

    [Fact]
    public async Task SingleOutputIsPublishedOnDemandThenReadAndReferenced()
    {
        var media = Media("a.jpg");
        var request = new RenderLibraryPublishRequest(_tenant, [WideProfile], [media]);
        // Nothing has been published yet, and the try-read does not publish, so it gives null.
        Assert.Null(await _publisher.TryReadAvailableOutputAsync(request, _destination));

        // The first call publishes and the second only reads the existing output.
        var published = await _publisher.EnsureAvailableOutputAsync(request, _destination);
        var read = await _publisher.EnsureAvailableOutputAsync(request, _destination);

        Assert.True(published!.PublishedNow);
        Assert.False(read!.PublishedNow);
        Assert.Equal(File.ReadAllBytes(Path.Combine(Folder, "library", read.RelativePath)), read.ImageBytes);
        Assert.Equal(read.ImageBytes, (await _publisher.TryReadAvailableOutputAsync(request, _destination))!.ImageBytes);

        // With no source checksum on the media, no reference is returned. Once the checksum is
        // set, even upper-cased, the reference is found, and its checksum is the output file's
        // SHA-256 rather than the source's.
        Assert.Null(await _publisher.TryGetAvailableReferenceAsync(request, _destination));
        string sourceChecksum = await SourceFileChecksum.ComputeSha256Async(media.SourcePath);
        var known = request with { Media = [media with { SourceChecksumSha256 = sourceChecksum.ToUpperInvariant() }] };
        var reference = await _publisher.TryGetAvailableReferenceAsync(known, _destination);
        Assert.Equal(read.RelativePath, reference!.RelativePath);
        Assert.Equal(await SourceFileChecksum.ComputeSha256Async(Path.Combine(Folder, "library", read.RelativePath)), reference.ChecksumSha256);
    }

    private RenderLibraryPublishRequest Request(params RenderLibraryPublishMedia[] media) =>
        new(_tenant, [WideProfile, TallProfile], media);

    /// <summary>
    /// Each media item gets a new id, a 320x240 source image, the relative path Trips/name, the
    /// Unix epoch as capture time and one location, Oslo. The trailing nulls leave optional values
    /// such as the source checksum unset.
    /// </summary>
    private RenderLibraryPublishMedia Media(string fileName) => new(
        Guid.NewGuid(), _source, fileName, Image(fileName, 320, 240), $"Trips/{fileName}", "Trips",
        DateTimeOffset.UnixEpoch, [new(Guid.NewGuid(), "Oslo")], [], [], [], null, null, null);
}
