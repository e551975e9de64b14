using System;
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;

public class EnemySpawner : AppBase, IReactToRoom
{
    [SerializeField]
    [AssetList(Path = "Prefabs/Enemies/")]
    [Sirenix.OdinInspector.InlineEditor(Sirenix.OdinInspector.InlineEditorModes.LargePreview)]
    private EnemyBase enemyTemplate;
    [SerializeField]
    private bool roomBased = true;

    private Room room;
    private ParticleSystem spawnEffect;
    private Vector3 spawnScale;
    private EnemyBase spawnedEnemy;

    private void Start()
    {
        spawnEffect = transform.GetChild(0).GetComponent<ParticleSystem>();
        //setting height to 0 because it no longer needs to be high to prevent the room from spawning
        Vector3 pos = transform.position;
        pos.y = 0;
        transform.position = pos;
    }
#if UNITY_EDITOR
    private void OnValidate()
    {
        if(enemyTemplate != null && roomBased)
        {
            gameObject.name = string.Format("Spawner_{0}", enemyTemplate.name);
        }
    }
#endif
    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        if (!roomBased)
        {
            return;
        }
        //setup for room initialization
        room = _room;
        _room.OnSpawnerLoaded();
        spawnedEnemy = Instantiate(enemyTemplate, transform.position, new Quaternion());
        spawnedEnemy.gameObject.SetActive(false);
        spawnedEnemy.OnDestroyed += () =>
        {
            room.OnSpawnerDestroyed();
        };
    }
    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
    {
        switch (_event)
        {
            case E.RoomEvent.Entered: break;
            case E.RoomEvent.Exited: break;
            case E.RoomEvent.CombatStart:
                if (enemyTemplate == null)
                { return; }
                this.StartCoroutine(this.SpawnEnemyCoroutine());
                break;
            case E.RoomEvent.CombatEnd: break;
        }
    }
    //This is for Checkpoints A and B.
    public void SpawnEnemyFromSetup(System.Action _deathCallBack, Transform customParent = null)
    {
        if (customParent == null)
        {
            spawnedEnemy = Instantiate(enemyTemplate, transform.position, new Quaternion());
        }
        else
        {
            spawnedEnemy = Instantiate(enemyTemplate, customParent);
        }
        spawnedEnemy.gameObject.SetActive(false);
        spawnedEnemy.OnDestroyed += () =>
        {
            _deathCallBack.Invoke();
        };
        this.StartCoroutine(SpawnEnemyCoroutine());
    }
    //Accepts already created checkpoint enemies from the checkpoint manager
    //Used after the player has already taken a Checkpoint A option
    public void SpawnEnemy(EnemyBase _template, System.Action _deathCallBack)
    {
        spawnedEnemy = Instantiate(_template, transform.position, new Quaternion());
        spawnedEnemy.gameObject.SetActive(false);
        spawnedEnemy.OnDestroyed += () =>
        {
            _deathCallBack.Invoke();
        };
        enemyTemplate = _template;
        this.StartCoroutine(this.SpawnEnemyCoroutine());
    }

    private IEnumerator SpawnEnemyCoroutine()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
        spawnEffect.Play();

        spawnScale = Vector3.one * enemyTemplate.GetComponent<CapsuleCollider>().radius * 2.5f;
        spawnEffect.transform.localScale = spawnScale;

        yield return new WaitForSeconds(0.5f);
        SoundManager.Instance.PlayEnvSound(Assets.sound_endspawn, 1f);

        spawnedEnemy.transform.position = transform.position;
        spawnedEnemy.gameObject.SetActive(true);
    }
}
