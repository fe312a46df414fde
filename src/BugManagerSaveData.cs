/*
 * Field-only save record pairing an event id with a time and count.
 */
using System;

public class BugManagerSaveData
{
    public string EventId;
    public DateTime Bug;
    public int BugsActivated;
}
