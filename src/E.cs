using UnityEngine;

public class E {

	/// <summary>
	/// These are the events passed to IReactToRoom.OnRoomEvent.
	/// Values are implicit ints from zero; reordering shifts any stored values.
	/// </summary>
	public enum RoomEvent {
		Entered,
		Exited,
		CombatStart,
		CombatEnd,
		GenerationDone
	}

}
