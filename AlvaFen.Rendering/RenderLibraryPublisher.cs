/*
 * Decides, for each pair of source image and output profile, whether a rendered copy in a
 * OneDrive, Google Drive or Dropbox destination is current, then renders and stores those that
 * need it. PrepareAsync is the shared first step of every public method. It hashes the render
 * inputs, looks up the stored record and asks a status planner for a plan item. PublishAsync
 * groups the plan by source image, renders each group's pending profiles into temporary files in
 * one renderer call, uploads each file, then writes the output record and the render record,
 * recording failures per item. Temporary files are deleted after every group, whether it succeeds,
 * fails or is cancelled.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using AlvaFen.Core.Media;
using AlvaFen.Core.RenderLibrary;
namespace AlvaFen.Rendering;
public sealed class RenderLibraryPublisher
{
    /// <summary>
    /// Passed into every input hash and stored with each record written here, so changing it
    /// changes every newly computed input hash.
    /// </summary>
    public const string RenderEngineVersion = "teltemex-skia-jpeg-q90-444-v2";
    /// <summary>
    /// Like ThemeRevision, this is only mixed into the input hash.
    /// </summary>
    public const string LayoutDigest = "teltemex-layout-v1";
    public const string ThemeRevision = "teltemex-theme-070912-v1";
    /// <summary>
    /// When the checksum writer is null, a source checksum computed during preparation is used but
    /// never saved.
    /// </summary>
    private readonly ITeltemexImageRenderer _renderer; private readonly IRenderLibraryRepository _renderRepository; private readonly IRenderLibraryOutputRepository _outputRepository; private readonly IMediaSourceChecksumWriter? _checksumWriter;
    public RenderLibraryPublisher(ITeltemexImageRenderer renderer,IRenderLibraryRepository renderRepository,IRenderLibraryOutputRepository outputRepository,IMediaSourceChecksumWriter? checksumWriter=null){_renderer=renderer;_renderRepository=renderRepository;_outputRepository=outputRepository;_checksumWriter=checksumWriter;}
    /// <summary>
    /// Runs the full preparation without rendering: source files lacking a stored checksum are
    /// hashed and the destination is checked, so this can still be slow or throw.
    /// </summary>
    public async Task<IReadOnlyList<RenderLibraryPlanItem>> PlanAsync(RenderLibraryPublishRequest request,IRenderLibraryPublishDestination destination,CancellationToken cancellationToken=default,IProgress<RenderLibraryPublishProgress>? progress=null)
    {return (await PrepareAsync(request,destination,cancellationToken,progress)).Select(item=>item.Plan).ToList();}
    /// <summary>
    /// Returns a reference only when an up-to-date record also has a non-empty output file instance
    /// id and a valid output checksum; no output bytes are read.
    /// </summary>
    public async Task<RenderLibraryOutputReference?> TryGetAvailableReferenceAsync(RenderLibraryPublishRequest request,IRenderLibraryPublishDestination destination,CancellationToken cancellationToken=default)
    {if(request.Media.Count!=1||request.Profiles.Count!=1)throw new ArgumentException("One image and profile are required.");
        // Without a stored source checksum this returns null before preparing, so the source file
        // is never hashed here.
        if(SourceFileChecksum.Normalize(request.Media[0].SourceChecksumSha256)is null)return null;var work=(await PrepareAsync(request,destination,cancellationToken)).Single();
        return work.Plan.Status==RenderLibraryPlanStatus.UpToDate&&work.Existing?.OutputMediaFileInstanceId is {}id&&id!=Guid.Empty&&SourceFileChecksum.Normalize(work.Existing?.OutputChecksumSha256) is {}checksum?new(work.Plan.RelativeOutputPath,checksum):null;}
    /// <summary>
    /// Unlike TryGetAvailableReferenceAsync, this prepares even without a stored source checksum,
    /// hashing the local file if needed.
    /// </summary>
    public async Task<RenderLibraryPreRenderedOutput?> TryReadAvailableOutputAsync(RenderLibraryPublishRequest request,IRenderLibraryPublishDestination destination,CancellationToken cancellationToken=default)
    {if(request.Media.Count!=1||request.Profiles.Count!=1)throw new ArgumentException("A pre-rendered preview lookup requires exactly one image and one profile.",nameof(request));var work=(await PrepareAsync(request,destination,cancellationToken)).Single();
        if(work.Plan.Status!=RenderLibraryPlanStatus.UpToDate||work.Existing?.OutputChecksumSha256 is not string checksum)return null;
        // The destination read is given the expected checksum; a null result means no output is
        // returned. PublishedNow is false because nothing was rendered.
        var bytes=await destination.ReadOutputAsync(work.Plan.RelativeOutputPath,checksum,cancellationToken);return bytes is null?null:new(work.Plan.RelativeOutputPath,bytes,false);}
    /// <summary>
    /// With force set, items already up to date are rendered again instead of skipped.
    /// </summary>
    public async Task<RenderLibraryPublishResult> PublishAsync(RenderLibraryPublishRequest request,IRenderLibraryPublishDestination destination,IProgress<RenderLibraryPublishProgress>? progress=null,CancellationToken cancellationToken=default,bool force=false)
    {var work=await PrepareAsync(request,destination,cancellationToken,progress);progress?.Report(new(work.Count,work.Count,$"{work.Count} of {work.Count}","Preparing render plan"));
        // Outcomes are indexed by plan position, so the result keeps plan order even though work
        // runs grouped by image.
        var target=await _outputRepository.GetOrCreateTargetAsync(request.TenantId,destination.SourceType,destination.BaseUri,cancellationToken);var outcomes=new RenderLibraryPublishOutcome[work.Count];
        // Group by source so every selected profile of an image is rendered in one batch and stored after its own generation completes.
        foreach(var media in work.Select((item,index)=>new IndexedWorkItem(index,item)).GroupBy(item=>item.Item.Media.MediaAssetId))
        {cancellationToken.ThrowIfCancellationRequested();var renderItems=new List<TemporaryWorkItem>();
            // Items to render each get a new temporary path; skipped items are reported as
            // complete at once, using a one-based count.
            foreach(var indexed in media){var item=indexed.Item;if(item.Plan.Status==RenderLibraryPlanStatus.UpToDate&&!force){outcomes[indexed.Index]=new(item.Plan,RenderLibraryPublishOutcomeKind.Skipped,null);progress?.Report(new(indexed.Index+1,work.Count,$"Up to date: {item.Plan.SourceFileName} ({item.Plan.Profile.Key})",null));continue;}renderItems.Add(new(indexed.Index,item,TemporaryOutputPath(item.Plan.Profile.FileExtension)));}
            // A group whose items are all skipped needs no render call.
            if(renderItems.Count==0)continue;var first=renderItems[0];progress?.Report(new(first.Index,work.Count,$"{first.Index+1} of {work.Count}: {first.Item.Plan.SourceFileName}",$"Preparing render ({renderItems.Count} of {request.Profiles.Count} selected profile(s) require generation)"));
        // One render call covers the whole group, so a single renderer error fails every pending
        // profile of that image.
        try{progress?.Report(new(first.Index,work.Count,$"{first.Index+1} of {work.Count}: {first.Item.Plan.SourceFileName}",$"Rendering image ({renderItems.Count} profile(s))"));await RenderTemporaryBatchAsync(renderItems,cancellationToken);}
        catch(OperationCanceledException){DeleteTemporaryFiles(renderItems);throw;}
        catch(Exception exception){foreach(var temporary in renderItems){
                // After a render failure the group's temporary files are deleted and publishing
                // moves on to the next image.
                await TryRecordFailureAsync(request.TenantId,temporary.Item,exception.Message,cancellationToken);outcomes[temporary.Index]=new(temporary.Item.Plan,RenderLibraryPublishOutcomeKind.Failed,exception.Message);ReportCompleted(progress,temporary,work.Count);}DeleteTemporaryFiles(renderItems);continue;}
            // Each item is stored separately, so one failed upload or database write fails only
            // that profile; cancellation still stops the whole publish.
            try{foreach(var temporary in renderItems){cancellationToken.ThrowIfCancellationRequested();try{progress?.Report(new(temporary.Index,work.Count,$"{temporary.Index+1} of {work.Count}: {temporary.Item.Plan.SourceFileName}","Storing "+temporary.Item.Plan.Profile.Key));
            await PersistRenderedOutputAsync(request.TenantId,temporary,target.StorageSourceId,destination,cancellationToken);outcomes[temporary.Index]=new(temporary.Item.Plan,RenderLibraryPublishOutcomeKind.Published,null);}
        catch(OperationCanceledException){throw;}catch(Exception exception){await TryRecordFailureAsync(request.TenantId,temporary.Item,exception.Message,cancellationToken);outcomes[temporary.Index]=new(temporary.Item.Plan,RenderLibraryPublishOutcomeKind.Failed,exception.Message);}
                ReportCompleted(progress,temporary,work.Count);}
            }
        finally{DeleteTemporaryFiles(renderItems);}
        }
        // Every slot is filled by a skip, a render failure or the store loop, so the throw is only
        // reached if that bookkeeping breaks.
        return new(outcomes.Select(item=>item??throw new InvalidOperationException("A Render Library outcome was not recorded.")).ToList());}
    /// <summary>
    /// Tries a read first, then force-publishes and reads again; forcing covers records marked up
    /// to date whose output could not be read. Any failed item returns null.
    /// </summary>
    public async Task<RenderLibraryPreRenderedOutput?> EnsureAvailableOutputAsync(RenderLibraryPublishRequest request,IRenderLibraryPublishDestination destination,IProgress<RenderLibraryPublishProgress>? progress=null,CancellationToken cancellationToken=default)
    {var existing=await TryReadAvailableOutputAsync(request,destination,cancellationToken);if(existing is not null)return existing;var result=await PublishAsync(request,destination,progress,cancellationToken,force:true);if(result.FailedCount>0)return null;
        var published=await TryReadAvailableOutputAsync(request,destination,cancellationToken);return published is null?null:published with{PublishedNow=true};}
    /// <summary>
    /// Builds one work item per image and profile in request order (images outer, profiles inner),
    /// so 3 images and 4 profiles give 12 items.
    /// </summary>
    private async Task<IReadOnlyList<PreparedWorkItem>> PrepareAsync(RenderLibraryPublishRequest request,IRenderLibraryPublishDestination destination,CancellationToken cancellationToken,IProgress<RenderLibraryPublishProgress>? progress=null)
    {ValidateRequest(request);ArgumentNullException.ThrowIfNull(destination);if(destination.SourceType is not(MediaSourceType.OneDrive or MediaSourceType.GoogleDrive or MediaSourceType.Dropbox))throw new ArgumentException("The Render Library destination must be OneDrive, Google Drive, or Dropbox.",nameof(destination));int total=request.Media.Count*request.Profiles.Count;progress?.Report(new(0,total,$"0 of {total}","Loading Render Library records"));
        // Records for every requested image are loaded in one repository call.
        var sourceIds=request.Media.Select(item=>item.MediaAssetId).Distinct().ToList();var records=await _renderRepository.ListForMediaAsync(request.TenantId,sourceIds,cancellationToken);
        // ToDictionary throws on a repeated (asset id, profile key), so the repository may return
        // at most one record per pair.
        var storedByKey=records.ToDictionary(item=>(item.MediaAssetId,item.Profile.Key),item=>item);var results=new List<PreparedWorkItem>(request.Media.Count*request.Profiles.Count);
        var progressThrottle=Stopwatch.StartNew();
        // A stored checksum is used after normalizing; otherwise the local file is hashed, which
        // ValidateRequest ensures exists.
        foreach(var media in request.Media){cancellationToken.ThrowIfCancellationRequested();string? knownSourceChecksum=SourceFileChecksum.Normalize(media.SourceChecksumSha256);string sourceChecksum=knownSourceChecksum??await SourceFileChecksum.ComputeSha256Async(media.SourcePath,cancellationToken);
        if(knownSourceChecksum is null&&_checksumWriter is not null)await TrySaveSourceChecksumAsync(request.TenantId,media,sourceChecksum,cancellationToken);
        // Lowercase hex SHA-256 of the map image; null when there are no map bytes or the array is
        // empty.
        string? mapChecksum=media.MapImageBytes is {Length:>0}?Convert.ToHexString(SHA256.HashData(media.MapImageBytes)).ToLowerInvariant():null;
            // Progress goes out for the first item, the last item, and otherwise only after 200 ms
            // since the last report; with 12 items, items 1 and 12 are always reported.
            foreach(var profile in request.Profiles){int itemNumber=results.Count+1;if(progress is not null&&(itemNumber==1||itemNumber==total||progressThrottle.Elapsed>=TimeSpan.FromMilliseconds(200))){progress.Report(new(itemNumber,total,$"{itemNumber} of {total}: {media.SourceFileName}","Checking Render Library record ("+profile.Key+")"));progressThrottle.Restart();}var path=RenderLibraryPathPlanner.BuildRelativePath(new(request.TenantId,media.SourceStorageSourceId,media.MediaAssetId,media.SourceFileName,media.SourceRelativeFolder,profile));
                // The engine version is a parameter so the same inputs can be hashed again with a
                // stored record's engine version. Map input counts only when both the map asset id
                // and the map checksum are present.
                string Hash(string engine)=>RenderLibraryInputHasher.Compute(new(
                    $"{request.TenantId:N}|{media.SourceStorageSourceId:N}|{NormalizeIdentity(media.SourceFileUri)}",sourceChecksum,null,media.CaptureTimestamp,
                    media.Locations,media.Events,media.People,media.Tags,media.MapVisualAssetId is {} map&&mapChecksum is not null?new RenderLibraryMapInput(map,mapChecksum):null,
                    profile,LayoutDigest,ThemeRevision,engine));
                // inputHash uses the current engine; it goes into the plan and is written back on
                // publish or failure.
                storedByKey.TryGetValue((media.MediaAssetId,profile.Key),out var existing);string inputHash=Hash(RenderEngineVersion),compatibleHash;
                // Rehashing with the stored engine version lets a record of the same tenant whose
                // other inputs are unchanged keep a matching hash under an older engine.
                compatibleHash=existing is not null&&existing.TenantId==request.TenantId?Hash(existing.RenderEngineVersion):inputHash;
                // Preserve recognized JPEG revisions already present in the database. Older fixed WebCanvas outputs are
                // digest-matched, preventing users from having to wait through a second render after upgrading from them.
                if(existing?.RenderEngineVersion=="teltemex-web-canvas-jpeg-v2"){var fixedHash=Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(inputHash+"teltemex-web-canvas-jpeg-v2"+"teltemex-web-icon-footer-v2"))).ToLowerInvariant();if(string.Equals(existing.RenderInputHash,fixedHash,StringComparison.OrdinalIgnoreCase))compatibleHash=fixedHash;}
                // The destination existence check is awaited only when the record belongs to this
                // tenant, has an equal profile and no display template id.
                bool exists=existing is not null&&existing.TenantId==request.TenantId&&existing.Profile==profile&&!existing.DisplayTemplateId.HasValue&&await destination.OutputExistsAsync(path,cancellationToken);
                // The planner compares compatibleHash, while the plan keeps inputHash.
                var status=RenderLibraryStatusPlanner.Evaluate(compatibleHash,existing is null?null:new(existing.RenderInputHash,existing.Status,exists));results.Add(new(media,new(media.MediaAssetId,media.SourceFileName,profile,path,inputHash,status),existing,CreateRenderRequest(media,profile)));
        }
    }
        // Output paths are compared case-insensitively; any collision aborts before rendering or
        // writing anything.
        var duplicate=results.GroupBy(item=>item.Plan.RelativeOutputPath,StringComparer.OrdinalIgnoreCase).FirstOrDefault(group=>group.Count()>1);if(duplicate is not null)throw new InvalidOperationException("More than one render would use the path "+duplicate.Key+".");return results;}
    /// <summary>
    /// Cancellation is rethrown; any other error from the writer is ignored.
    /// </summary>
    private async Task TrySaveSourceChecksumAsync(Guid tenantId,RenderLibraryPublishMedia media,string checksum,CancellationToken cancellationToken)
    {try{await _checksumWriter!.SaveChecksumAsync(tenantId,media.SourceStorageSourceId,media.MediaAssetId,checksum,cancellationToken);}
        catch(OperationCanceledException){throw;}
        catch{// Saving the checksum is best-effort; a later publish computes and saves it again.
        }
    }
    /// <summary>
    /// An item whose record is already Available is left alone, so a render failure does not
    /// overwrite it. Write errors are ignored unless cancellation was requested.
    /// </summary>
    private async Task TryRecordFailureAsync(Guid tenantId,PreparedWorkItem item,string error,CancellationToken cancellationToken) { if(item.Existing?.Status==RenderLibraryStoredStatus.Available)return;try{await _renderRepository.UpsertAsync(new(tenantId,item.Media.MediaAssetId,item.Plan.Profile,item.Plan.RenderInputHash,RenderEngineVersion,RenderLibraryStoredStatus.Failed,Error:error,MediaRenderId:ValidRenderId(item.Existing)),cancellationToken);}catch(Exception) when(!cancellationToken.IsCancellationRequested){}}
    
    private async Task RenderTemporaryBatchAsync(IReadOnlyList<TemporaryWorkItem> items,CancellationToken cancellationToken)
    {
        // Request every selected profile of a source image in one renderer call.
        foreach(var item in items)Directory.CreateDirectory(Path.GetDirectoryName(item.TemporaryPath)??throw new InvalidOperationException("The Render Library temporary directory is unavailable."));
        // Each request pairs the prepared render request with the item's temporary output path.
        var requests=items.Select(item=>new TeltemexRenderFileRequest(item.Item.Request,item.TemporaryPath)).ToList();
        // The token only stops the task from starting; RenderToFiles gets no token, so a started
        // batch runs to the end.
        await Task.Run(()=>_renderer.RenderToFiles(requests),cancellationToken);
        // Cancellation during rendering is noticed here, after the files are written.
        cancellationToken.ThrowIfCancellationRequested();
    }
    
    /// <summary>
    /// The upload happens before the output and render records are written, so a record is marked
    /// Available only after its file reached the destination.
    /// </summary>
    private async Task PersistRenderedOutputAsync(Guid tenantId,TemporaryWorkItem temporary,Guid targetStorageSourceId,IRenderLibraryPublishDestination destination,CancellationToken cancellationToken)
    {var item=temporary.Item;
        // The checksum and size are taken from the temporary file before upload and stored as the
        // output's values.
        string checksum=await SourceFileChecksum.ComputeSha256Async(temporary.TemporaryPath,cancellationToken);var fileInfo=new FileInfo(temporary.TemporaryPath);
        await destination.PublishAsync(item.Plan.RelativeOutputPath,temporary.TemporaryPath,item.Media.CaptureTimestamp,cancellationToken);var generatedAt=DateTimeOffset.UtcNow;
        // Passing the existing output file instance id lets the repository update that row instead
        // of adding another.
        var outputId=await _outputRepository.UpsertOutputAsync(new(tenantId,item.Media.MediaAssetId,targetStorageSourceId,item.Plan.RelativeOutputPath,Path.GetFileName(item.Plan.RelativeOutputPath),checksum,fileInfo.Length,item.Plan.Profile.Width,item.Plan.Profile.Height,generatedAt,item.Existing?.OutputMediaFileInstanceId),cancellationToken);
        var stored=await _renderRepository.UpsertAsync(new(tenantId,item.Media.MediaAssetId,item.Plan.Profile,item.Plan.RenderInputHash,RenderEngineVersion,RenderLibraryStoredStatus.Available,OutputMediaFileInstanceId:outputId,OutputChecksumSha256:checksum,GeneratedAtUtc:generatedAt,MediaRenderId:ValidRenderId(item.Existing)),cancellationToken);
        // A null result becomes an exception, which PublishAsync records as a failure for this
        // item.
        if(stored is null)throw new InvalidOperationException("Could not persist the available Render Library state.");}
    /// <summary>
    /// Progress uses a one-based position, so index 0 of 12 reports "Completed 1 of 12".
    /// </summary>
    private static void ReportCompleted(IProgress<RenderLibraryPublishProgress>? progress,TemporaryWorkItem item,int total) { if(progress is not null)progress.Report(new(item.Index+1,total,$"Completed {item.Index+1} of {total}",null)); }
    private static void DeleteTemporaryFiles(IEnumerable<TemporaryWorkItem> items) { foreach(var item in items)DeleteTemporaryFile(item.TemporaryPath); }
    private static void DeleteTemporaryFile(string path) { if(File.Exists(path))File.Delete(path); }
    /// <summary>
    /// Only the capture year is passed, as invariant text or empty. Only the first location by
    /// current-culture, case-insensitive name is used, while events, people and tags are sorted
    /// ordinally.
    /// </summary>
    private static TeltemexRenderRequest CreateRenderRequest(RenderLibraryPublishMedia media,RenderLibraryProfile profile)
    {
        return new TeltemexRenderRequest(
            new RenderCanvasSize(profile.Key, profile.Width, profile.Height),
            media.SourcePath,
            media.CaptureTimestamp?.Year.ToString(System.Globalization.CultureInfo.InvariantCulture)??string.Empty,
            media.Locations.OrderBy(item=>item.DisplayName,StringComparer.CurrentCultureIgnoreCase).Select(item=>item.DisplayName).FirstOrDefault()??string.Empty,
            media.Events.OrderBy(item=>item.DisplayName,StringComparer.Ordinal).Select(item=>item.DisplayName).ToList(),
            media.People.OrderBy(item=>item.DisplayName,StringComparer.Ordinal).Select(item=>item.DisplayName).ToList(),
            media.Tags.OrderBy(item=>item.DisplayName,StringComparer.Ordinal).Select(item=>item.DisplayName).ToList(),media.MapImageBytes);
    }
    /// <summary>
    /// A new GUID per call keeps temporary names unique; the profile's extension is appended as
    /// given.
    /// </summary>
    private static string TemporaryOutputPath(string extension)=>Path.Combine(Path.GetTempPath(),"AlvaFen","render-library",$"{Guid.NewGuid():N}{extension}");
    /// <summary>
    /// Trimming, turning backslashes into slashes and upper-casing make "c:\Photos\a.jpg " and
    /// "C:/photos/A.JPG" hash alike.
    /// </summary>
    private static string NormalizeIdentity(string value)=>value.Trim().Replace('\\','/').ToUpperInvariant();
    /// <summary>
    /// An empty GUID counts as no render id, so it is never written back.
    /// </summary>
    private static Guid? ValidRenderId(RenderLibraryRecord? record)=>record?.MediaRenderId is {} id&&id!=Guid.Empty?id:null;
    /// <summary>
    /// Needs a tenant, at least one image and profile, and for each image non-empty ids plus either
    /// a valid stored checksum or an existing local file.
    /// </summary>
    private static void ValidateRequest(RenderLibraryPublishRequest request){ArgumentNullException.ThrowIfNull(request);if(request.TenantId==Guid.Empty)throw new ArgumentException("A tenant id is required.",nameof(request));if(request.Media.Count==0||request.Profiles.Count==0)throw new ArgumentException("At least one image and profile are required.",nameof(request));if(request.Media.Any(item=>item.MediaAssetId==Guid.Empty||item.SourceStorageSourceId==Guid.Empty||(SourceFileChecksum.Normalize(item.SourceChecksumSha256) is null&&!File.Exists(item.SourcePath))))throw new ArgumentException("Every publish item requires a database identity and either a source checksum or local source file.",nameof(request));}
    /// <summary>
    /// Existing is the stored record matched by asset id and profile key; it may belong to another
    /// tenant.
    /// </summary>
    private sealed record PreparedWorkItem(RenderLibraryPublishMedia Media,RenderLibraryPlanItem Plan,RenderLibraryRecord? Existing,TeltemexRenderRequest Request);
    /// <summary>
    /// Index is the item's position in the plan, used to fill PublishAsync's outcomes array.
    /// </summary>
    private sealed record IndexedWorkItem(int Index,PreparedWorkItem Item);
    /// <summary>
    /// TemporaryPath is where the renderer writes; DeleteTemporaryFiles removes it after the group.
    /// </summary>
    private sealed record TemporaryWorkItem(int Index,PreparedWorkItem Item,string TemporaryPath);
}
