/*
 * Saved state pairing an event id with a last skill activation time and flag.
 */
using System;

public class KingMountManagerSaveData
{
    public string EventId;

    public DateTime LastActivateSkill;

    public bool KingMount;
}
