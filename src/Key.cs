/// <summary>
/// Pickup any player may collect, adding one key to their inventory.
/// </summary>
public class Key : ItemBase {

    protected override void OnPickup(Player _player)
    {
        _player.Inventory.AddKey(1);
    }

    public override bool ObtainPickupRequirement(Player _player)
    {
        return true;
    }
}
