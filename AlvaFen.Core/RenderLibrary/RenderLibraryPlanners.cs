using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace AlvaFen.Core.RenderLibrary;

public sealed record RenderLibraryStoredState(
    string RenderInputHash,
    RenderLibraryStoredStatus Status,
    bool OutputExists);

public static class RenderLibraryStatusPlanner
{
    /// <summary>
    /// No record is Missing; a different stored hash (case ignored) is Stale; a failed record is
    /// Failed; an output that is gone is Missing; else UpToDate.
    /// </summary>
    public static RenderLibraryPlanStatus Evaluate(string renderInputHash, RenderLibraryStoredState? stored)
    {
        if (stored is null)
            return RenderLibraryPlanStatus.Missing;
        if (!string.Equals(stored.RenderInputHash, renderInputHash, StringComparison.OrdinalIgnoreCase))
            return RenderLibraryPlanStatus.Stale;
        if (stored.Status == RenderLibraryStoredStatus.Failed)
            return RenderLibraryPlanStatus.Failed;
        return stored.OutputExists ? RenderLibraryPlanStatus.UpToDate : RenderLibraryPlanStatus.Missing;
    }
}

public sealed record RenderLibraryPathRequest(
    Guid TenantId,
    Guid StorageSourceId,
    Guid MediaAssetId,
    string? FileName,
    string? RelativeFolder,
    RenderLibraryProfile Profile);

public static class RenderLibraryPathPlanner
{
    /// <summary>
    /// "{storage source id}/{relative folder}/{file name}_{profile key}{extension}", the folder left
    /// out when null and the media asset id used for a blank file name.
    /// </summary>
    public static string BuildRelativePath(RenderLibraryPathRequest request)
    {
        string name = Path.GetFileNameWithoutExtension(request.FileName ?? "").Trim();
        if (name.Length == 0)
            name = request.MediaAssetId.ToString("N");
        string fileName = $"{name}_{request.Profile.Key}{request.Profile.FileExtension}";
        return request.RelativeFolder is null
            ? $"{request.StorageSourceId:N}/{fileName}"
            : $"{request.StorageSourceId:N}/{request.RelativeFolder}/{fileName}";
    }
}

/// <summary>
/// Everything that a render depends on; DisplayTemplateDigest is null without a display template.
/// </summary>
public sealed record RenderLibraryRenderInput(
    string SourceIdentity,
    string SourceChecksumSha256,
    string? DisplayTemplateDigest,
    DateTimeOffset? CaptureTimestamp,
    IReadOnlyList<RenderLibraryContextValue> Locations,
    IReadOnlyList<RenderLibraryContextValue> Events,
    IReadOnlyList<RenderLibraryContextValue> People,
    IReadOnlyList<RenderLibraryContextValue> Tags,
    RenderLibraryMapInput? Map,
    RenderLibraryProfile Profile,
    string LayoutDigest,
    string ThemeRevision,
    string RenderEngineVersion);

public static class RenderLibraryInputHasher
{
    /// <summary>
    /// Lowercase hex SHA-256 of one canonical text of every value: each value is written with its
    /// length, timestamps in UTC round-trip form, lists in order as id and name, null as empty.
    /// </summary>
    public static string Compute(RenderLibraryRenderInput input)
    {
        var text = new StringBuilder();
        void Add(string? value) => text.Append(value?.Length ?? 0).Append(':').Append(value).Append('\n');
        void AddValues(IReadOnlyList<RenderLibraryContextValue> values)
        {
            Add(values.Count.ToString(CultureInfo.InvariantCulture));
            foreach (var value in values)
            {
                Add(value.Id.ToString("N"));
                Add(value.DisplayName);
            }
        }

        Add(input.SourceIdentity);
        Add(input.SourceChecksumSha256);
        Add(input.DisplayTemplateDigest);
        Add(input.CaptureTimestamp?.UtcDateTime.ToString("O", CultureInfo.InvariantCulture));
        AddValues(input.Locations);
        AddValues(input.Events);
        AddValues(input.People);
        AddValues(input.Tags);
        Add(input.Map?.VisualAssetId.ToString("N"));
        Add(input.Map?.ChecksumSha256);
        Add(input.Profile.Key);
        Add(input.Profile.Width.ToString(CultureInfo.InvariantCulture));
        Add(input.Profile.Height.ToString(CultureInfo.InvariantCulture));
        Add(input.Profile.FileExtension);
        Add(input.LayoutDigest);
        Add(input.ThemeRevision);
        Add(input.RenderEngineVersion);
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text.ToString()))).ToLowerInvariant();
    }
}
