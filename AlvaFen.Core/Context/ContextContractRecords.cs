namespace AlvaFen.Core.Context;

/// <summary>
/// Request and result types of the context service contracts. The contracts' implementer fills in
/// their members; this library reads none of them.
/// </summary>
public sealed record MapAssetLoadRequest;

public sealed record MapAssignmentRequest;

public sealed record MediaContextAssignmentRows;

public sealed record CommonMediaContext;

public sealed record MediaContextSelectionRequest;

public sealed record MemoryContextSaveRequest;

public sealed record MemoryContextDeleteRequest;

public sealed record MemoryContextMutationResult;

public sealed record MediaContextAssignmentResult;

public sealed record MediaContextClearRequest;

public sealed record MediaContextClearResult;
