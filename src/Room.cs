/*
 * Keeps one dungeon room's listeners in sync with room events. Init gathers IReactToRoom objects
 * from the second child and tells each one which room it is in. Spawners raise and lower a
 * counter; the count must be set before OnGenerationDone for a navmesh to be built. Player
 * triggers show the first child and, for non-boss rooms, wait until the player crosses the nearest
 * door before sending Entered and CombatStart. When the counter falls to zero, the room plays its
 * clear sounds and sends CombatEnd.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.AI;
[Serializable]
public class Room : AppBase {
	public RoomType roomType;
	public Doors doors;
	public int gridX;
	public int gridY;
	int seed;

	/// <summary>
	/// Listeners get every distributed event in the order they were registered.
	/// </summary>
	private List<IReactToRoom> roomObjects = new List<IReactToRoom>();
	/// <summary>
	/// Counts live spawners. It is serialized, so it can also start from an inspector value.
	/// </summary>
	[SerializeField] int enemySpawners;
	[SerializeField] BoxCollider boxCollider;

	NavMeshSurface navMeshSurface = null;

	[SerializeField] bool testingMode;


	public NavMeshSurface NavMeshSurface { get { return navMeshSurface; } }

	public void Init(System.Random _rnd) {

		if (roomType == RoomType.Battle)
		{
			LootSpawnPoint lootpoint = transform.GetChild(1).GetComponentInChildren<LootSpawnPoint>();

			if (lootpoint == null)
			{
				// The added point sits on the room root and not under child 1, so the search below
				// does not register it a second time.
				LootSpawnPoint item = gameObject.AddComponent<LootSpawnPoint>();
				roomObjects.Add(item);//add interactables to the list
				item.OnRoomLoaded(this, _rnd);
			}
		}

		IReactToRoom[] compiledObjects = transform.GetChild(1).GetComponentsInChildren<IReactToRoom>();

		for (int i = 0; i < compiledObjects.Length; i++)
		{
			roomObjects.Add(compiledObjects[i]);

			compiledObjects[i].OnRoomLoaded(this, _rnd);//mandatory call to set room
		}

	}
	public void OnGenerationDone()
	{
		if (enemySpawners != 0)
		{
			// Only rooms with spawners get a NavMeshSurface. Its mesh is built from physics
			// colliders in Config.collisionMask, with the room root moved to IgnoreNavigation.
			gameObject.layer = LayerMask.NameToLayer("IgnoreNavigation");

			navMeshSurface = gameObject.AddComponent<NavMeshSurface>();
			navMeshSurface.useGeometry = NavMeshCollectGeometry.PhysicsColliders;
			navMeshSurface.layerMask = Config.collisionMask;
			navMeshSurface.BuildNavMesh();//build only this room
		}

		DistributeEvent(E.RoomEvent.GenerationDone);
		// Child 0 stays hidden until the player enters, and is hidden again on exit.
		transform.GetChild(0).gameObject.SetActive(false);

	}
	public void OnSpawnerLoaded()
	{
		enemySpawners += 1;
	}
	public void OnSpawnerDestroyed()
	{
		// With two spawners, the first destruction leaves 1 and nothing happens; the second leaves
		// 0 and starts the clear sequence in CheckRoomState.
		enemySpawners -= 1;

		CheckRoomState();
	}

	public void OnPlayerEnter(Player _player)
	{
		transform.GetChild(0).gameObject.SetActive(true);
		// Boss rooms skip the door wait and music changes: Entered and CombatStart go out at once,
		// after the player's coroutines are stopped.
		if (roomType == RoomType.Boss)
		{
			_player.StopAllCoroutines();
			DistributeEvent(E.RoomEvent.Entered);
			DistributeEvent(E.RoomEvent.CombatStart);
			return;
		}

		StartCoroutine(checkPlayerEntry(_player,
				() =>
				{
					DistributeEvent(E.RoomEvent.Entered);

					// CombatStart is sent only while spawners remain, and battle music plays only
					// in Battle rooms.
					if (enemySpawners > 0)
					{
						DistributeEvent(E.RoomEvent.CombatStart);
						SoundManager.Instance.PlayEnvSound(Assets.doorClose);

						switch(roomType)
						{
							case RoomType.Battle:
								SoundManager.Instance.PlayMusic(Assets.battleMusic);
								break;
						}
					}

					else
					{
						// In a cleared room, only Treasure, Shop, Battle and Start rooms change
						// the music; other types keep whatever is playing.
						if (roomType == RoomType.Treasure || roomType == RoomType.Shop)
							SoundManager.Instance.PlayMusic(Assets.treasureMusic);

						if (roomType == RoomType.Battle || roomType == RoomType.Start)
							SoundManager.Instance.PlayMusic(Assets.idleMusic);
					}
				}));
	}

	public void OnPlayerExit(Player _player)
	{
		transform.GetChild(0).gameObject.SetActive(false);
		DistributeEvent(E.RoomEvent.Exited);
	}
	IEnumerator checkPlayerEntry(Player _player, Action _entered)
	{
		// Empty door slots sit at negative infinity, so they never win. If all four are empty, the
		// search returns null and Entered is never sent.
		Door getClosestDoor = doors.GetClosestDoor(_player.transform.position);

		if (getClosestDoor == null)
		{
			Debug.Log("Could not find any doors..");
			yield break;
		}
				
		Vector3 targetPosition = getClosestDoor.walkPoint.position;
		Vector3 doorPosition = getClosestDoor.transform.position;

		//if player is not past the door already, request a walk to a closer position near the door
		if (Vector3.Dot(getClosestDoor.transform.forward, doorPosition - _player.transform.position) > 0) 
		{
			_player.WalkTo(targetPosition); 
		}

		//wait till player has passed the door 
		yield return new WaitUntil(() => Vector3.Dot(getClosestDoor.transform.forward, doorPosition - _player.transform.position) < 0);

		_entered();
	}


	void CheckRoomState()
	{
		// Fires on every call while the count is zero or below. It stops the music and plays the
		// clear sound, then hands the door sound, idle music and CombatEnd to
		// CoroutineUtils.WaitForSeconds with 1 second.
		if (enemySpawners <= 0)
		{
			SoundManager.Instance.StopMusic();
			SoundManager.Instance.PlayEnvSound(Assets.onRoomClear);
			StartCoroutine(CoroutineUtils.WaitForSeconds(() => {
				SoundManager.Instance.PlayEnvSound(Assets.doorClose);
				SoundManager.Instance.PlayMusic(Assets.idleMusic);
				DistributeEvent(E.RoomEvent.CombatEnd); }, 1f));
		}
	}


	/// <summary>
	/// Sends CombatStart or CombatEnd directly, without touching the spawner count or the music.
	/// </summary>
	public void ForceStartCombat(bool _force)
	{
		if (_force)
			DistributeEvent(E.RoomEvent.CombatStart);
		else
			DistributeEvent(E.RoomEvent.CombatEnd);
	}

	private void DistributeEvent(E.RoomEvent _event)
	{
		for (int i = 0; i < roomObjects.Count; i++)
		{
			// Every listener gets the room's grid cell along with the event.
			roomObjects[i].OnRoomEvent(_event, new IntVector2(gridX, gridY));
		}
	}
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("Player"))
		{
			this.OnPlayerEnter(other.gameObject.GetComponent<Player>());
		}
	}
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.CompareTag("Player"))
		{
			this.OnPlayerExit(other.gameObject.GetComponent<Player>());
		}
	}
	public void AddListener(IReactToRoom _interface)
	{
		// There is no duplicate check, so a listener added twice receives each event twice.
		roomObjects.Add(_interface);
	}

	[Serializable]
	public class Doors {
		public Door Left;
		public Door Right;
		public Door Forward;
		public Door Back;

		public int rotationsDone;

		/// <summary>
		/// Rotates the slots one step: Left takes the old Forward, Forward the old Right, Right the
		/// old Back, and Back the old Left.
		/// </summary>
		public void ShiftDoors(bool _right) {

			List<Door> doors = GetDoorList();

			Door temp = doors[0];
			doors.RemoveAt(0);

			doors.Insert(doors.Count, temp);

			Left = doors[0];
			Forward = doors[1];
			Right = doors[2];
			Back = doors[3];
		}
		public Door GetDoor(int _index) {
			switch (_index)
			{
				case 0: return Left;
				case 1: return Forward;
				case 2: return Right;
				case 3: return Back;
			}
			return null;
		}
		/// <summary>
		/// Returns the slot two positions away, so 0 gives Right and 1 gives Back. Any other index
		/// gives null.
		/// </summary>
		public Door GetDoorOpposite(int _index) {
			switch (_index) {
				case 2: return Left;
				case 3: return Forward;
				case 0: return Right;
				case 1: return Back;
			}
			return null;
		}
		public Door[] GetDoorArray() {
			return new Door[] { Left, Forward, Right, Back };
		}

		public List<Door> GetDoorList() {
			List<Door> doors = new List<Door>();
			doors.Add(Left);
			doors.Add(Forward);
			doors.Add(Right);
			doors.Add(Back);
			return doors;
		}
		public Vector3[] GetDoorLocations() {
			List<Vector3> doorLocations = new List<Vector3>();

			Door[] doorArray = GetDoorArray();

			for (int i = 0; i < doorArray.Length; i++) {
				if (doorArray[i] != null) {
					doorLocations.Add(doorArray[i].transform.position);
				}
				else {
					// The placeholder keeps the array at four entries, aligned with the GetDoor
					// indices.
					doorLocations.Add(Vector3.negativeInfinity);
				}
			}
			return doorLocations.ToArray();
		}

		public Door GetClosestDoor(Vector3 _position) {
			Vector3[] locations = GetDoorLocations();

			int closestIndex = -1;
			float closestDistance = Mathf.Infinity;
			for (int i = 0; i < locations.Length; i++) {

				float distance = Vector3.Distance( _position, locations[i]);

				// The strict comparison keeps the earlier index on a tie.
				if (distance < closestDistance) {
					closestDistance = distance;
					closestIndex = i;
				}
			}

			return GetDoor(closestIndex);
		}
	}

}
