using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using TMPro;
using Cinemachine;
using Sirenix.OdinInspector;

/// <summary>
/// Spawns the boss frozen on first room entry, plays the intro, then hands control back and tells
/// the room once the boss dies.
/// </summary>
public class BossSpawner : AppBase , IReactToRoom , IDamageable
{
	#region FIELDS

	CinemachineVirtualCamera virtualCamera;
	PlayableDirector playableDirector;

	Room room;

	//to teleport the player after Cutscene
	[SerializeField] Transform playerTeleportLocation;

	[SerializeField] [AssetList(Path = "Prefabs/Enemies/Bosses/")] [InlineEditor(InlineEditorModes.LargePreview)] EnemyBase spawnBoss;

	EnemyBase spawnedBoss;

	[SerializeField] Transform bossSpawnPoint;

	//show name of the boss
	[SerializeField] TMP_Text nameText;

	HealthBarBoss bossHealthBar;

	bool playedCutscene;

	#endregion

	#region FUNCTIONS

	void Awake()
	{

		playableDirector = GetComponent<PlayableDirector>();
		bossHealthBar = GetComponentInChildren<HealthBarBoss>(true);
		// Unparented so the health bar is not switched off when this spawner deactivates itself.
		bossHealthBar.transform.SetParent(null);
	}

	public void OnRoomLoaded(Room _room, System.Random _rnd)
	{
		// Reports to the room first; the room hears again through OnSpawnerDestroyed one second
		// after the boss dies.
		_room.OnSpawnerLoaded();

		room = _room;

		//disable, so Cutscene only plays when player is in room
		gameObject.SetActive(false);
	}

	public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
	{
		switch (_event)
		{
			case E.RoomEvent.Entered:

				// Only the first entry triggers; entering the room again does nothing.
				if (!playedCutscene)
				{
					playedCutscene = true;

					//activate script to start cutscene
					gameObject.SetActive(true);

					//spawn enemy
					spawnedBoss = Instantiate(spawnBoss, bossSpawnPoint.transform.position, bossSpawnPoint.transform.rotation);
					// The disabled component keeps the boss idle for the cutscene; it is enabled
					// again when the cutscene ends.
					spawnedBoss.enabled = false; //but disable movement

					//set name text
					nameText.text = spawnedBoss.EnemyName;

					Stats stats = spawnedBoss.GetComponent<Stats>();

					//link health bar to boss
					bossHealthBar.AddListener(stats);
					
					//and add self as listener for boss death
					stats.AddListener(this, null, null);
					SoundManager.Instance.StopMusic();

					//disable player
					Player.GetPlayer().gameObject.SetActive(false);

					StartCoroutine(StartCutcene());
				}
				break;
			case E.RoomEvent.Exited:
				break;
			case E.RoomEvent.CombatStart:
				break;
			case E.RoomEvent.CombatEnd:
				break;
			default:
				break;
		}
	}

	//cutscen routine
	IEnumerator StartCutcene()
	{

		//start cutscene
		playableDirector.Play();

		//wait until cutscene is finished
		yield return new WaitUntil(() => playableDirector.state != PlayState.Playing);

		// The screen goes fully opaque to hide the teleport, then fades back over 3 seconds.
		ScreenFadeManager.Instance.SetAlpha(1);

		Player.GetPlayer().gameObject.SetActive(true); //reenable player

		//reposition player near ladder
		Player.GetPlayer().transform.position = playerTeleportLocation.position;

		Player.GetPlayer().SetControllable(true);
		Player.GetPlayer().SetVisible(true);

		ScreenFadeManager.Instance.Fade(3f);

		SoundManager.Instance.PlayMusic(Assets.bossMusic);


		//enable boss & health bar
		bossHealthBar.gameObject.SetActive(true);
		spawnedBoss.enabled = true;

		//disable self
		gameObject.SetActive(false);

	}	

	public void OnDamaged(DamageInfo _damageInfo) { }

	public void OnDeath()
	{

		//wait a bit and mark room as cleared
		Player.GetPlayer().StartCoroutine(DeathCoroutine());
		

	}

	private IEnumerator DeathCoroutine()
	{
		yield return new WaitForSeconds(1f);
		room.OnSpawnerDestroyed();
	}

	#endregion

}
