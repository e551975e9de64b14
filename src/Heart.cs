/// <summary>
/// Pickup collectable only while the player is damaged; it heals one point.
/// </summary>
public class Heart : ItemBase {

    protected override void OnPickup(Player _player)
    {
        _player.Stats.Heal(1f);
    }

    public override bool ObtainPickupRequirement(Player _player)
    {
        return _player.Stats.IsDamaged;
    }
}
