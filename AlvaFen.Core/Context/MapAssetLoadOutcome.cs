/*
 * Outcome of loading a map asset, with fixed numbers: Created 0, Updated 1, Skipped 2, Failed 3.
 */
namespace AlvaFen.Core.Context;

public enum MapAssetLoadOutcome
{
    Created = 0,
    Updated = 1,
    Skipped = 2,
    Failed = 3,
}
