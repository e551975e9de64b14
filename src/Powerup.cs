/*
 * A pickup that takes a random powerup from Assets.powerups when its room loads and shows its
 * sprite. On pickup, it stops every child particle system, plays the obtained effect and passes
 * the powerup and its index to the player's inventory; it has no pickup requirement.
 */
using UnityEngine;

public class Powerup : ItemBase, IReactToRoom
{
    [SerializeField]
    private GameObject powerupIndicator;
    [SerializeField]
    private SpriteRenderer powerupSprite;
    private ParticleSystem[] particleSystems;
    [SerializeField]
    private ParticleSystem particleSystem_Obtained;
    [SerializeField]
    private Powerup_Data powerupData;
    private int powerupID;

    private void Start()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
    }

    protected override void OnPickup(Player _player)
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Stop();
        }
        particleSystem_Obtained.Play();
        _player.Inventory.AddPowerup(powerupData, powerupID);
    }


    public override bool ObtainPickupRequirement(Player _player)
    {
        return true;
    }

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        // The exclusive bound gives an index from 0 to Length - 1, which is kept for AddPowerup.
        powerupID = _rnd.Next(0, Assets.powerups.Length);
        powerupData = Assets.powerups[powerupID];
        powerupSprite.sprite = powerupData.sprite;
    }

    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
    {
    }
}
