/*
 * Runs one shop slot. When its room finishes generating, it spawns a hidden random item and shows
 * its price, then reveals the item when the room is entered. It sells the item once, to a player
 * who has enough coins and meets the item's pickup requirement. OnRoomLoaded must come before
 * GenerationDone, because the spawn draws from the room's random generator.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PurchaseItem : MonoBehaviour, IInteractable, IReactToRoom
{
    [SerializeField, AssetList(Path = "Prefabs/Items/"), InlineEditor(InlineEditorModes.LargePreview)] private ItemBase[] spawnableItems;
    private ItemBase spawnedItem;
    
    private int price;
    private TextMesh textMesh;
    private SpriteRenderer spriteRenderer;
    private bool purchased;
    private System.Random rnd;
    private Room room;

    private void Awake()
    {
        textMesh = GetComponentInChildren<TextMesh>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    public void OnInteracton(Player _player)
    {
        // All three checks must pass. A failed check costs nothing and leaves the item for sale.
        if (!purchased && _player.Inventory.Coins >= price && spawnedItem.ObtainPickupRequirement(_player))
        {
            purchased = true;
            _player.Inventory.RemoveCoin(price);
            spawnedItem.OnInteracton(_player);

            textMesh.gameObject.SetActive(false);
            spriteRenderer.gameObject.SetActive(false);
        }
    }
    
    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {
        rnd = _rnd;
        room = _room;
    }

    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
    {
        if (_event == E.RoomEvent.Entered && !purchased)
        {
            spawnedItem.gameObject.SetActive(true);
        }

        if (_event == E.RoomEvent.GenerationDone)
        {
            spawnedItem = Instantiate(spawnableItems[rnd.Next(0, spawnableItems.Length)], transform.position, new Quaternion());
            spawnedItem.gameObject.SetActive(false);
            spawnedItem.gameObject.tag = "Untagged";

            // Only an exact Powerup has the room passed on; subclasses fail this type comparison.
            if (spawnedItem.GetType() == typeof(Powerup))
            {
                ((Powerup)spawnedItem).OnRoomLoaded(room, rnd);
            }

            price = spawnedItem.Price;
            textMesh.text = string.Format("{0}", price);
        }
    }
}
