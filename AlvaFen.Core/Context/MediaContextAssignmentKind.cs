/*
 * Kinds of context a media asset can be assigned, fixed as Location 0, Person 1, Event 2 and Tag
 * 3.
 */
namespace AlvaFen.Core.Context;

public enum MediaContextAssignmentKind
{
    Location = 0,
    Person = 1,
    Event = 2,
    Tag = 3,
}
