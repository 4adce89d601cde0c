/*
 * Validates and packages a tenant's request for the status of imported media files, so every
 * instance holds a non-empty tenant id, at least one distinct non-empty storage source id, and
 * case-insensitively deduplicated file URI lists.
 */
using System.Linq;

namespace AlvaFen.Core.Media;

public sealed record ImportedMediaStatusRequest
{
    /// <summary>
    /// Wraps the single source id in a list so both constructors share one validation path.
    /// </summary>
    public ImportedMediaStatusRequest(Guid tenantId, Guid storageSourceId, IReadOnlyList<string> fileUris)
        : this(tenantId, [storageSourceId], fileUris)
    {
    }

    public ImportedMediaStatusRequest(
        Guid tenantId,
        IReadOnlyList<Guid> storageSourceIds,
        IReadOnlyList<string> fileUris)
    {
        if (tenantId == Guid.Empty)
        {
            throw new ArgumentException("A tenant id is required.", nameof(tenantId));
        }

        // Empty ids are dropped before the count check, so a list like [Guid.Empty, Guid.Empty]
        // throws.
        var materializedStorageSourceIds = storageSourceIds
            .Where(id => id != Guid.Empty)
            .Distinct()
            .ToList();

        if (materializedStorageSourceIds.Count == 0)
        {
            throw new ArgumentException(
                "At least one storage source id is required.",
                nameof(storageSourceIds));
        }

        TenantId = tenantId;
        StorageSourceIds = materializedStorageSourceIds;
        // An empty fileUris list is accepted and yields empty lists.
        FileUris = fileUris
            .Select(MediaFileIdentity.NormalizeFileUri)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        // Candidates are expanded from the raw input, not from the normalized FileUris.
        FileUriLookupCandidates = fileUris
            .SelectMany(MediaPath.FileUriLookupCandidates)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    public Guid TenantId { get; }

    public IReadOnlyList<Guid> StorageSourceIds { get; }

    public IReadOnlyList<string> FileUris { get; }

    public IReadOnlyList<string> FileUriLookupCandidates { get; }
}
