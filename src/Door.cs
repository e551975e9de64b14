using UnityEngine;

/// <summary>
/// Default room door to be reused for almost every door in game. 
/// </summary>
public class Door : AppBase, IInteractable, IReactToRoom
{
    [SerializeField]
    private Animation anim;

    [SerializeField]
    private GameObject gameObjectLock;

    [SerializeField]
    private GameObject gameObjectCollision;

    private TeleportVolume teleportVolume;

    private bool isLocked = false;

    /// <summary>
    /// Used for looking towards the rooms centerpos. 
    /// </summary>
    [SerializeField]
    public Transform center;

    [SerializeField]
    private GameObject wall;

    private bool isWall = false;

    [SerializeField]
    public Transform walkPoint;

    private bool roomClosed = false;

    /// <summary>
    /// Grabs components
    /// </summary>
    private void Awake()
    {
        anim            = base.gameObject.GetComponentInChildren<Animation>();
        teleportVolume  = base.gameObject.GetComponentInChildren<TeleportVolume>();
    }

    /// <summary>
    /// Changes type of door based on chosen room type
    /// </summary>
    /// <param name="_type"></param>
    public void SetType(RoomType _type)
    {
        switch (_type)
        {
            case RoomType.Boss:
                ChangeToBossDoor();
                break;
            case RoomType.Treasure:
                SetUnlockable(true);
                ChangeToTreasureDoor();
                break;
            case RoomType.Secret:
                ChangeToWall(true);
                break;
            case RoomType.Gauntlet:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Turns a door into a wall, think easter egg
    /// </summary>
    /// <param name="_change"></param>
    public void ChangeToWall(bool _change)
    {
        // GetComponentsInChildren includes this object itself, so the door root is hidden too and
        // must be re-enabled below.
        Transform[] trans = transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < trans.Length; i++)
        {
            trans[i].gameObject.SetActive(!_change);
        }

        wall.gameObject.SetActive(_change);
        // Keeps the root active after the loop above turned it off, so the wall child stays
        // visible.
        base.gameObject.SetActive(true);
        isWall = _change;
    }

    /// <summary>
    /// Changes color of boss arrow to red and applies the boss door material
    /// </summary>
    public void ChangeToBossDoor()
    {
        // The true argument finds the arrow sprite even while it is inactive, for instance after
        // ChangeToWall.
        SpriteRenderer sp = base.gameObject.GetComponentInChildren<SpriteRenderer>(true);
        
        Color _color = sp.color;
        Color newColor = Color.red;
        // Keeps the arrow's original transparency and changes only its hue.
        newColor.a = _color.a;

        sp.color = newColor;

        ChangeDoorMaterials(Assets.material_BossDoor);
    }

    /// <summary>
    /// Changes Doormeshes to be the gold material.
    /// </summary>
    public void ChangeToTreasureDoor()
    {
        ChangeDoorMaterials(Assets.material_TreasureDoor);
    }

    private void ChangeDoorMaterials(Material _mat)
    {
        MeshRenderer[] meshes = anim.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < meshes.Length; ++i)
        {
            meshes[i].material = _mat;
        }
    }

    /// <summary>
    /// Makes it possible to unlock a door with a key
    /// </summary>
    /// <param name="_set"></param>
    public void SetUnlockable(bool _set)
    {
        // Unlockable doors start closed instantly, so a locked door shows no closing animation
        // when the room is set up.
        ChangeDoorState(false, _set);
        // The tag is what marks the door as usable with a key; clearing it stops further key
        // interaction.
        base.gameObject.tag = _set ? "Interactable" : "Untagged";
        isLocked = _set;
        gameObjectLock.gameObject.SetActive(_set);
        // The box collider exists only for key interaction, so it is on only while the door is
        // locked.
        base.gameObject.GetComponent<BoxCollider>().enabled = _set;
    }

    public void OnInteracton(Player _player)
    {
        // While combat keeps the room closed, a key cannot open the door, so fights cannot be
        // skipped.
        if (roomClosed) // disable unlockstate if player isnt in correct room
            return;

        // Only one key is spent per door, and nothing happens at zero keys.
        if (_player.Inventory.Keys > 0)
        {
            SoundManager.Instance.PlayPlayerSound(Assets.sound_DoorOpen);
            _player.Inventory.RemoveKey(1);
            SetUnlockable(false);
            ChangeDoorState(true);
        }
    }

    public void SetWarpTarget(Transform _target)
    {
        teleportVolume.SetWarpPoint(_target);
    }

    private void ChangeDoorState(bool _open, bool _instant = false)
    {
        // Speed 200 plays the clip at 100 times the normal rate, so an instant change finishes in
        // about one frame.
        float _speed = 2.0f;
        if (_instant)
        {
            _speed = 200.0f;
        }

        if (_open)
        {
            anim["DoorOpen"].time = 0.0f;
            anim["DoorOpen"].speed = _speed;
            anim.Play();
        }
        else
        {
            // Closing plays "DoorOpen" backwards from its end, so only one clip is needed for both
            // directions.
            anim["DoorOpen"].time = anim["DoorOpen"].length;
            anim["DoorOpen"].speed = -_speed;
            anim.Play();
        }

        // The blocking collision is active exactly while the door is closed.
        gameObjectCollision.gameObject.SetActive(!_open);
    }

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {

    }

    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
    {
        switch (_event)
        {
            case E.RoomEvent.Entered:
                break;
            case E.RoomEvent.Exited:
                break;
            // Walls ignore combat events so the door parts hidden by ChangeToWall are never
            // animated.
            case E.RoomEvent.CombatStart:
                if (isWall)
                    return;
                roomClosed = true;
                ChangeDoorState(false);
                break;
            case E.RoomEvent.CombatEnd:
                if (isWall)
                    return;

                // A locked door stays shut after combat and only opens once a key is used.
                if (!isLocked)
                    ChangeDoorState(true);

                roomClosed = false;
                break;
            default:
                break;
        }
    }
}
