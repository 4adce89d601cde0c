/*
 * Contract to save or delete memory context, each from its own request type, both returning a
 * MemoryContextMutationResult.
 */
namespace AlvaFen.Core.Context;

public interface IMemoryContextWriter
{
    Task<MemoryContextMutationResult> SaveAsync(
        MemoryContextSaveRequest request,
        CancellationToken cancellationToken = default);

    Task<MemoryContextMutationResult> DeleteAsync(
        MemoryContextDeleteRequest request,
        CancellationToken cancellationToken = default);
}
