/*
 * Reports progress as Completed of Total, with a message and optional activity step.
 */
namespace AlvaFen.Rendering;


public sealed record RenderLibraryPublishProgress(
	int Completed,
	int Total,
	string Message,
	string? ActivityStep = null);
