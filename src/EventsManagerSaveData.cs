/*
 * EventsManager's save: the ids of the events already completed.
 */
using System.Collections.Generic;

public class EventsManagerSaveData
{
    public List<string> completedEvents;
}
