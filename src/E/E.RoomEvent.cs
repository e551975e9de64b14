namespace E
{
    /// <summary>
    /// These are the events passed to IReactToRoom.OnRoomEvent.
    /// </summary>
    public enum RoomEvent
    {
        Entered,
        Exited,
        CombatStart,
        CombatEnd,
        GenerationDone
    }
}
