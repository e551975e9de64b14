/// <summary>
/// Pickup that any player may collect, adding one coin to their inventory.
/// </summary>
public class Coin : ItemBase {

    protected override void OnPickup(Player _player)
    {
        _player.Inventory.AddCoin(1);
    }

    public override bool ObtainPickupRequirement(Player _player)
    {
        return true;
    }
}
