/*
 * Wraps the list of publish outcomes and tallies them by kind on demand.
 */
namespace AlvaFen.Rendering;

using System;
using System.Collections.Generic;
using System.Linq;

public sealed record RenderLibraryPublishResult(IReadOnlyList<RenderLibraryPublishOutcome> Outcomes)
{
	/// <summary>
	/// Each count rescans Outcomes on every read rather than caching a total.
	/// </summary>
	public int PublishedCount => Outcomes.Count(item => item.Kind == RenderLibraryPublishOutcomeKind.Published);

	public int SkippedCount => Outcomes.Count(item => item.Kind == RenderLibraryPublishOutcomeKind.Skipped);

	public int FailedCount => Outcomes.Count(item => item.Kind == RenderLibraryPublishOutcomeKind.Failed);
}
