/*
 * Kinds of memory context a mutation targets, including category kinds, so Event is 3 and Tag is 5
 * here but 2 and 3 in MediaContextAssignmentKind; converting between them must go by name.
 */
namespace AlvaFen.Core.Context;

public enum MemoryContextMutationKind
{
    Location = 0,
    Person = 1,
    PersonCategory = 2,
    Event = 3,
    EventCategory = 4,
    Tag = 5,
    TagCategory = 6,
}
