namespace AlvaFen.Rendering;

/// <summary>
/// What publishing did with one plan item.
/// </summary>
public enum RenderLibraryPublishOutcomeKind
{
    Published = 0,
    Skipped = 1,
    Failed = 2,
}
