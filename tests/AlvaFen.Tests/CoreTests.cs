/*
 * Checks that the core value types check and normalise their input when they are built. Profile
 * types trim text and turn blank optional fields into null. Map, assignment and import requests
 * refuse empty ids and blank or over-long text, and remove repeats from id lists while keeping the
 * first-seen order. Other tests check derived values: billing flags from a subscription status, a
 * photo working copy's file descriptor, and preference lookups that return null when nothing is
 * saved. The shared Tenant and Asset ids serve wherever a valid id is needed, and the Operation
 * helper at the end builds a photo operation around an optional copy.
 */
using AlvaFen.Core.Accounts;
using AlvaFen.Core.Context;
using AlvaFen.Core.GooglePhotos;
using AlvaFen.Core.Media;
using AlvaFen.Core.Preferences;

namespace AlvaFen.Tests;

public class CoreTests
{
    /// <summary>
    /// Random on each run, so assertions may rely only on these being non-empty, never on their
    /// values.
    /// </summary>
    private static readonly Guid Tenant = Guid.NewGuid();
    private static readonly Guid Asset = Guid.NewGuid();

    [Fact]
    public void ProfileUpdateTrimsAndDetailsNormaliseBlanks()
    {
        // Required fields are trimmed and optional all-space fields become null, so " Ada " gives
        // "Ada", " " gives a null phone and " Oslo " gives "Oslo".
        var update = new UserProfileUpdate(" Ada ", " ", null, null, " Oslo ", null, null, "Norway");
        Assert.Equal(("Ada", null, "Oslo"), (update.DisplayName, update.PhoneNumber, update.City));

        var details = new UserProfileDetails(Guid.NewGuid(), " a@b.no ", "Ada", "  ", null, null, " Oslo ", null, null, null);
        Assert.Equal(("a@b.no", null, "Oslo"), (details.Email, details.PhoneNumber, details.City));
    }

    [Fact]
    public void ProfileRefusesBlankRequiredAndOverLongFields()
    {
        // An all-space required display name fails with a message containing "is required", and a
        // 41-digit phone fails the 40-character limit.
        Assert.Contains("is required", Assert.Throws<ArgumentException>(() =>
            new UserProfileUpdate("   ", null, null, null, null, null, null, null)).Message);
        Assert.Contains("cannot exceed 40", Assert.Throws<ArgumentException>(() =>
            new UserProfileUpdate("Ada", new string('1', 41), null, null, null, null, null, null)).Message);
        // The length limit is checked after trimming: 2 + 160 + 2 characters trim to 160 and are
        // accepted.
        Assert.Equal(160, new UserProfileUpdate("  " + new string('a', 160) + "  ", null, null, null, null, null, null, null).DisplayName.Length);
        // An empty user id is refused even when every other field is null.
        Assert.Throws<ArgumentException>(() =>
            new UserProfileDetails(Guid.Empty, null, null, null, null, null, null, null, null, null));
    }

    [Fact]
    public void BillingFlagsFollowTheSubscription()
    {
        // With a null status the snapshot has no subscription; otherwise it gets one with that
        // status and null or false in its other fields.
        LibraryBillingSnapshot Snapshot(BillingSubscriptionStatus? status) => new(Guid.NewGuid(), [],
            status is { } value ? new(Guid.NewGuid(), null, value, null, null, null, null, false, null, DateTimeOffset.UtcNow) : null);

        var active = Snapshot(BillingSubscriptionStatus.Active);
        // Across these three cases, checkout is offered unless the subscription is Active, and
        // billing management is offered whenever a subscription exists, even a cancelled one.
        Assert.False(active.CanStartCheckout);
        Assert.True(active.CanManageBilling);

        var none = Snapshot(null);
        Assert.True(none.CanStartCheckout);
        Assert.False(none.CanManageBilling);

        var cancelled = Snapshot(BillingSubscriptionStatus.Canceled);
        Assert.True(cancelled.CanStartCheckout);
        Assert.True(cancelled.CanManageBilling);
    }

    [Fact]
    public void MapRequestsAcceptGoodInput()
    {
        // The display name is trimmed on construction.
        Assert.Equal("Harbor", new MapRenameRequest(Tenant, Asset, "  Harbor ").DisplayName);
        var file = new MapAssetLoadFile(" map.png ", " /tmp/map.png", " image/png ", Asset, "  Harbor  ");
        // FileName, MimeType and DisplayName are trimmed, but FullPath keeps its leading space
        // exactly as given.
        Assert.Equal(("map.png", " /tmp/map.png", "image/png", "Harbor"), (file.FileName, file.FullPath, file.MimeType, file.DisplayName));
        // DisplayName is optional; leaving it out gives null, while an all-space value is refused
        // below.
        Assert.Null(new MapAssetLoadFile("a.png", "/a.png", "image/png").DisplayName);
        // The batch holds the given file instance itself, not an equal copy.
        Assert.Same(file, new MapAssetBatchLoadRequest(Tenant, [file]).Files.Single());
        // Two deletion requests with the same ids compare equal by value.
        Assert.Equal(new MapDeletionRequest(Tenant, Asset), new MapDeletionRequest(Tenant, Asset));
    }

    [Fact]
    public void MapRequestsRefuseBadInput()
    {
        // Each factory here must throw ArgumentException: an empty tenant or asset id, a blank or
        // 201-character name, a blank file name, path or MIME type, or a display name that is
        // given but all spaces.
        var refused = new Func<object>[]
        {
            () => new MapRenameRequest(Guid.Empty, Asset, "Harbor"),
            () => new MapRenameRequest(Tenant, Guid.Empty, "Harbor"),
            () => new MapRenameRequest(Tenant, Asset, "  "),
            () => new MapRenameRequest(Tenant, Asset, new string('a', 201)),
            () => new MapAssetLoadFile(" ", "/a.png", "image/png"),
            () => new MapAssetLoadFile("a.png", "", "image/png"),
            () => new MapAssetLoadFile("a.png", "/a.png", " "),
            () => new MapAssetLoadFile("a.png", "/a.png", "image/png", null, "   "),
            () => new MapAssetBatchLoadRequest(Guid.Empty, []),
            () => new MapDeletionRequest(Guid.Empty, Asset),
            () => new MapDeletionRequest(Tenant, Guid.Empty),
        };
        // A factory that returns without throwing fails the whole test.
        Assert.All(refused, create => Assert.Throws<ArgumentException>(create));
    }

    [Fact]
    public void AssignmentRequestDropsEmptyAndRepeatedIds()
    {
        Guid first = Guid.NewGuid(), second = Guid.NewGuid(), item = Guid.NewGuid();
        // [second, Empty, first, second] becomes [second, first]: empty ids are dropped and
        // repeats are removed, keeping the first occurrence in its place. [Empty, item, item]
        // becomes [item].
        var request = new MediaContextAssignmentRequest(Tenant, [second, Guid.Empty, first, second],
            MediaContextAssignmentKind.Tag, [Guid.Empty, item, item]);
        Assert.Equal([second, first], request.MediaAssetIds);
        Assert.Equal([item], request.ContextItemIds);
        // If filtering leaves no media ids, the request is still built with an empty list rather
        // than refused.
        Assert.Empty(new MediaContextAssignmentRequest(Tenant, [Guid.Empty], MediaContextAssignmentKind.Tag, item).MediaAssetIds);

        // A single context item id that is empty is refused, and so is an empty tenant.
        Assert.Throws<ArgumentException>(() => new MediaContextAssignmentRequest(Tenant, [first], MediaContextAssignmentKind.Tag, Guid.Empty));
        Assert.Throws<ArgumentException>(() => new MediaContextAssignmentRequest(Guid.Empty, [first], MediaContextAssignmentKind.Tag, item));
    }

    [Fact]
    public void ImportedMediaStatusRequestNormalisesUrisAndExpandsCandidates()
    {
        Guid source = Guid.NewGuid();
        // Source ids are filtered like the assignment ids. In file URIs, backslashes become
        // forward slashes and surrounding spaces and slashes are removed. "Photos/2024/A.jpg" is
        // then dropped as a repeat of the first URI, so repeats are matched without regard to case
        // and the first spelling is kept.
        var request = new ImportedMediaStatusRequest(Tenant, [source, Guid.Empty, source],
            [@" \Photos\2024\a.jpg", "Photos/2024/A.jpg", "/b.jpg/"]);
        Assert.Equal([source], request.StorageSourceIds);
        Assert.Equal(["Photos/2024/a.jpg", "b.jpg"], request.FileUris);
        // For each kept URI, the candidates are its space-trimmed raw form, its normalised form
        // and a backslash form of that, with repeats removed. For "b.jpg" the backslash form is
        // the same string, so it appears once.
        Assert.Equal([@"\Photos\2024\a.jpg", "Photos/2024/a.jpg", @"Photos\2024\a.jpg", "/b.jpg/", "b.jpg"],
            request.FileUriLookupCandidates);

        // The single-source overload refuses an empty source id.
        Assert.Throws<ArgumentException>(() => new ImportedMediaStatusRequest(Tenant, Guid.Empty, ["a.jpg"]));
        Assert.Throws<ArgumentException>(() => new ImportedMediaStatusRequest(Guid.Empty, source, ["a.jpg"]));
    }

    [Fact]
    public void PhotoWorkingCopyDescribesTheSavedCopy()
    {
        // The provider string is matched without regard to case ("googledrive" gives GoogleDrive),
        // and the reference is built from the drive, item and parent ids.
        var file = new PhotoFile("googledrive", "drive", "item", "parent", "x.jpg", "/a/b/x.jpg", 1234);
        Assert.Equal(new CloudMediaReference(MediaSourceType.GoogleDrive, "drive", "item", "parent"), file.Reference);

        var captured = DateTimeOffset.UtcNow;
        // The expected descriptor takes "IMG_1.jpg" and the capture time from the origin, the
        // path, stored name, size 1234 and reference from the file, and "sum" from the copy.
        var operation = Operation(new PhotoCopy("sum", "source", "recipe", 10, 20, file), captured);
        Assert.Equal(new MediaFileDescriptor("IMG_1.jpg", "/a/b/x.jpg", "x.jpg", "/a/b", MediaSourceType.GoogleDrive,
            "image/jpeg", 1234, captured, TimestampProvenance.Manual, file.Reference, "sum"), operation.Descriptor);
    }

    [Fact]
    public void PhotoWorkingCopyRefusesMissingCopyAndUnknownProvider()
    {
        // A missing copy is refused only when Descriptor is read, not when the operation is built.
        Assert.Throws<InvalidOperationException>(() => Operation(null, null).Descriptor);
        // The provider name is matched without regard to case.
        Assert.Equal(MediaSourceType.OneDrive, new PhotoFolder("OneDrive", "d", "i", "n", "/p").SourceType);
        // An unknown provider is likewise refused only when Reference is read.
        Assert.Throws<InvalidOperationException>(() => new PhotoFile("Flickr", "d", "i", "p", "x.jpg", "/x.jpg", 1).Reference);
    }

    [Fact]
    public void PreferencesLookUpSavedValues()
    {
        Guid user = Guid.NewGuid(), library = Guid.NewGuid();
        var target = new RenderLibraryTargetPreference(MediaSourceType.OneDrive, "file:///renders");
        var mirror = new RenderLibraryLocalMirrorPreference(target);
        var oneDrive = new OneDriveLocalSourcePreference();
        var googleDrive = new GoogleDriveLocalSourcePreference("perm", "/g", DateTimeOffset.UtcNow);
        // The arguments are the slideshow folder, the render target, the preferred library per
        // user, the local mirror per library, and the OneDrive and Google Drive local sources per
        // user.
        var preferences = new ApplicationPreferences("/slides", target, new() { [user] = library },
            new() { [library] = mirror }, new() { [user] = oneDrive }, new() { [user] = googleDrive });

        Assert.Equal(library, preferences.PreferredLibraryIdFor(user));
        // `target with { }` is a separate but equal record, so the mirror lookup matches the saved
        // target by value.
        Assert.Same(mirror, preferences.RenderLibraryLocalMirrorFor(library, target with { }));
        Assert.Same(oneDrive, preferences.OneDriveLocalSourceFor(user));
        Assert.Same(googleDrive, preferences.GoogleDriveLocalSourceFor(user));
        Assert.Equal(target, new TenantSettingsSnapshot(Tenant, target).RenderLibraryTarget);
        // The display name joins the name and the path with " - ".
        Assert.Equal(@"Work - D:\Sync", new OneDriveSyncRootOption("Work", @"D:\Sync").DisplayName);
    }

    [Fact]
    public void PreferencesReadAbsentValuesAsNull()
    {
        Guid library = Guid.NewGuid();
        var saved = new RenderLibraryTargetPreference(MediaSourceType.OneDrive, "file:///renders");
        var preferences = new ApplicationPreferences(null,
            RenderLibraryLocalMirrors: new() { [library] = new RenderLibraryLocalMirrorPreference(saved) });

        // A mirror saved for a different source type does not match, and a null target finds
        // nothing.
        Assert.Null(preferences.RenderLibraryLocalMirrorFor(library, saved with { SourceType = MediaSourceType.Dropbox }));
        Assert.Null(preferences.RenderLibraryLocalMirrorFor(library, null));
        // With nothing saved, a lookup returns null and the gallery thumbnail size is Medium.
        Assert.Null(ApplicationPreferences.Empty.PreferredLibraryIdFor(Guid.NewGuid()));
        Assert.Equal(GalleryThumbnailSize.Medium, ApplicationPreferences.Empty.GalleryThumbnailSize);
        Assert.Throws<ArgumentException>(() => new TenantSettingsSnapshot(Guid.Empty, null));
    }

    /// <summary>
    /// Builds an operation from a googlephotos origin named IMG_1.jpg and a googledrive folder at
    /// /a/b. The copy may be null to reach the missing-copy path.
    /// </summary>
    private static PhotoOperation Operation(PhotoCopy? copy, DateTimeOffset? captured) => new(
        Guid.NewGuid(), Guid.NewGuid(), Asset, new PhotoOrigin("googlephotos", "client", "media", "IMG_1.jpg", captured),
        new PhotoFolder("googledrive", "drive", "parent", "b", "/a/b"), "saved", copy, []);
}
