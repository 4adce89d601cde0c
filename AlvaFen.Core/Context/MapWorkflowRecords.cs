/*
 * Immutable request and result records for map workflows: renaming a map, loading one or more map
 * files for a tenant, and reporting assignment and deletion outcomes. The request constructors
 * check their arguments and throw ArgumentException on bad input, so a constructed request already
 * holds trimmed, in-range values. Result records pair a success flag with a message, and load
 * results also carry a MapAssetLoadOutcome. A batch load reports one item result per file inside
 * an aggregate result.
 */
namespace AlvaFen.Core.Context;

public sealed record MapRenameRequest
{
    public MapRenameRequest(Guid tenantId, Guid visualAssetId, string displayName)
    {
        if (tenantId == Guid.Empty)
        {
            throw new ArgumentException("A tenant id is required.", nameof(tenantId));
        }

        if (visualAssetId == Guid.Empty)
        {
            throw new ArgumentException("A map visual asset id is required.", nameof(visualAssetId));
        }

        // The 200-character limit applies to the trimmed name, so a 205-character input with five
        // padding spaces passes and is stored as 200 characters.
        if (string.IsNullOrWhiteSpace(displayName) || displayName.Trim().Length > 200)
        {
            throw new ArgumentException("A map name between 1 and 200 characters is required.", nameof(displayName));
        }

        TenantId = tenantId;
        VisualAssetId = visualAssetId;
        DisplayName = displayName.Trim();
    }

    public Guid TenantId { get; }
    public Guid VisualAssetId { get; }
    public string DisplayName { get; }
}

public sealed record MapAssetLoadResult(
    bool Succeeded,
    MapAssetLoadOutcome Outcome,
    string Message);

public sealed record MapAssetBatchLoadRequest
{
    public MapAssetBatchLoadRequest(
        Guid tenantId,
        IReadOnlyList<MapAssetLoadFile> files)
    {
        if (tenantId == Guid.Empty)
        {
            throw new ArgumentException("A tenant id is required.", nameof(tenantId));
        }

        TenantId = tenantId;
        // The file list is stored as passed; the tenant id is its only check.
        Files = files;
    }

    public Guid TenantId { get; }
    public IReadOnlyList<MapAssetLoadFile> Files { get; }
}

public sealed record MapAssetLoadFile
{
    public MapAssetLoadFile(
        string fileName,
        string fullPath,
        string mimeType,
        Guid? targetVisualAssetId = null,
        string? displayName = null)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            throw new ArgumentException("A file name is required.", nameof(fileName));
        }

        if (string.IsNullOrWhiteSpace(fullPath))
        {
            throw new ArgumentException("A local file path is required.", nameof(fullPath));
        }

        if (string.IsNullOrWhiteSpace(mimeType))
        {
            throw new ArgumentException("A MIME type is required.", nameof(mimeType));
        }

        FileName = fileName.Trim();
        // The path is kept exactly as given, while the file name and MIME type are trimmed.
        FullPath = fullPath;
        MimeType = mimeType.Trim();
        TargetVisualAssetId = targetVisualAssetId;
        // Null means no display name was supplied, but a supplied name must pass the same 1 to 200
        // character rule that MapRenameRequest applies.
        DisplayName = NormalizeOptionalDisplayName(displayName);
    }

    public string FileName { get; }
    public string FullPath { get; }
    public string MimeType { get; }
    public Guid? TargetVisualAssetId { get; }
    public string? DisplayName { get; }

    private static string? NormalizeOptionalDisplayName(string? displayName)
    {
        if (displayName is null)
        {
            return null;
        }

        var normalized = displayName.Trim();

        // A whitespace-only name such as three spaces trims to length 0 and throws here, unlike
        // null, which returns earlier.
        if (normalized.Length < 1 || normalized.Length > 200)
        {
            throw new ArgumentException(
                "A map name between 1 and 200 characters is required.",
                nameof(displayName));
        }

        return normalized;
    }
}

/// <summary>
/// Each file's outcome is reported under its file name, so a caller can match results to the
/// submitted files.
/// </summary>
public sealed record MapAssetBatchItemResult(
    string FileName,
    bool Succeeded,
    MapAssetLoadOutcome Outcome,
    string Message);

public sealed record MapAssetBatchLoadResult(
    bool Succeeded,
    IReadOnlyList<MapAssetBatchItemResult> Items,
    string Message);

public sealed record MapAssignmentResult(
    bool Succeeded,
    string Message);

public sealed record MapDeletionResult(
    bool Succeeded,
    string Message);
