/*
 * Contract returning a CommonMediaContext for the media selection described by the request.
 */
namespace AlvaFen.Core.Context;

public interface IMediaContextAssignmentReader
{
    Task<CommonMediaContext> GetCommonContextAsync(
        MediaContextSelectionRequest request,
        CancellationToken cancellationToken = default);
}
