namespace AlvaFen.Core.Media;

/// <summary>
/// Request and result types of the media service contracts. The contracts' implementer fills in
/// their members; this library reads none of them.
/// </summary>
public sealed record DropboxFolder;

public sealed record DropboxFolderContents;

public sealed record MediaRemovalRequest;

public sealed record MediaRemovalResult;

public sealed record MediaRemovalProgress;

public sealed record DatabaseOnlyRemovalConfirmation;
