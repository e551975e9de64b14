/*
 * Decides at room load, from the room's random generator, whether and which prefab to drop, then
 * spawns it at this object's position on death.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class DamageEffect_DropItem : MonoBehaviour, IReactToRoom , IDamageable
{
	#region FIELDS

	//item to be spawned on death
	[SerializeField] [AssetList(Path = "Prefabs/Items/")] [InlineEditor(InlineEditorModes.LargePreview)] GameObject[] droppableObjects;
	[SerializeField] [Range(0f, 100f)] float dropChance;

	/// <summary>
	/// Stays -1 when the roll fails or the array is empty, so OnDeath spawns nothing.
	/// </summary>
	int dropID = -1; //the item that will be dropped

	#endregion

	#region FUNCTIONS	   

	public void OnRoomLoaded(Room _room, System.Random _rnd)
	{
		if (droppableObjects.Length > 0)
		{
			// Next(0, 100) yields 0 to 99, so a dropChance of 25 succeeds on rolls 0 to 24, which
			// is 25 of 100 outcomes.
			if (_rnd.Next(0, 100) < dropChance)
			{
				dropID = _rnd.Next(0, droppableObjects.Length);
			}
		}
		else
		{
			Debug.LogFormat("Object {0} has drop effect but no objects selected.", gameObject.name);
		}
	}

	public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos) { }

	public void OnDamaged(DamageInfo _damageInfo) { }

	public void OnDeath()
	{

		if(dropID != -1)
		{
			// The item keeps the prefab's own rotation, not this object's.
			GameObject item = Instantiate(droppableObjects[dropID], transform.position, droppableObjects[dropID].transform.rotation);
		}
		
	}

	#endregion
}
