// Stand-in for the database behind the Render Library repositories and the source checksum
// writer: the shipped program keeps these rows in its database, which can't be had here.
using AlvaFen.Core.Media;
using AlvaFen.Core.RenderLibrary;

namespace AlvaFen.Stubs;

/// <summary>
/// Keeps Render Library records, targets, outputs and source checksums in memory.
/// </summary>
public sealed class InMemoryRenderLibraryStore :
    IRenderLibraryRepository, IRenderLibraryOutputRepository, IMediaSourceChecksumWriter
{
    private readonly Dictionary<(Guid TenantId, Guid MediaAssetId, string ProfileKey), RenderLibraryRecord> _records = [];
    private readonly Dictionary<(Guid TenantId, MediaSourceType SourceType, string BaseUri), RenderLibraryOutputTarget> _targets = [];
    private readonly Dictionary<Guid, RenderLibraryOutput> _outputs = [];
    private readonly Dictionary<Guid, string> _sourceChecksums = [];

    public Task<IReadOnlyList<RenderLibraryRecord>> ListForMediaAsync(
        Guid tenantId,
        IReadOnlyList<Guid> mediaAssetIds,
        CancellationToken cancellationToken = default) =>
        Task.FromResult<IReadOnlyList<RenderLibraryRecord>>(_records.Values
            .Where(record => record.TenantId == tenantId && mediaAssetIds.Contains(record.MediaAssetId))
            .ToList());

    public Task<RenderLibraryRecord?> UpsertAsync(
        RenderLibraryRecord record,
        CancellationToken cancellationToken = default)
    {
        // This stub always stores and returns the record, never the null that the repository
        // contract allows for a record that was not saved.
        var stored = record.MediaRenderId is null ? record with { MediaRenderId = Guid.NewGuid() } : record;
        _records[(record.TenantId, record.MediaAssetId, record.Profile.Key)] = stored;
        return Task.FromResult<RenderLibraryRecord?>(stored);
    }

    public Task<RenderLibraryOutputTarget> GetOrCreateTargetAsync(
        Guid tenantId,
        MediaSourceType sourceType,
        string baseUri,
        CancellationToken cancellationToken = default)
    {
        if (!_targets.TryGetValue((tenantId, sourceType, baseUri), out var target))
            _targets[(tenantId, sourceType, baseUri)] = target = new RenderLibraryOutputTarget(Guid.NewGuid());
        return Task.FromResult(target);
    }

    public Task<Guid> UpsertOutputAsync(
        RenderLibraryOutput output,
        CancellationToken cancellationToken = default)
    {
        Guid id = output.MediaFileInstanceId ?? Guid.NewGuid();
        _outputs[id] = output;
        return Task.FromResult(id);
    }

    public Task SaveChecksumAsync(
        Guid tenantId,
        Guid storageSourceId,
        Guid mediaAssetId,
        string checksum,
        CancellationToken cancellationToken = default)
    {
        _sourceChecksums[mediaAssetId] = checksum;
        return Task.CompletedTask;
    }
}
