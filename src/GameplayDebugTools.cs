/*
 * Debug keys for testing gameplay, plus an initial room setup. Each frame, keys 1 to 5 do one of
 * the following: spawn a damage volume owned by this object, initialize and enter any Room within
 * radius 1, grant a random powerup, or add one key or one coin. Start runs the same room setup
 * once.
 */
using UnityEngine;

public class GameplayDebugTools : AppBase
{
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            DamageVolume hitbox = Instantiate(Assets.prefabDamageVolume, transform.root.position, new Quaternion());
			hitbox.Configure(999, 1, 0.1f, 25.45f, "Enemy", gameObject);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            Collider[] inside = Physics.OverlapSphere(transform.position, 1);
            for (int i = 0; i < inside.Length; i++) {
                if (inside[i].gameObject.tag == "Room") {
                    Room room = inside[i].GetComponent<Room>();
                    room.Init(new System.Random());
                    room.OnPlayerEnter(transform.root.GetComponent<Player>());
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.Alpha3)) {
            // Integer Random.Range excludes its maximum, so the index runs from 0 to Length minus
            // 1 and is passed along with the powerup.
            int index = UnityEngine.Random.Range(0, Assets.powerups.Length);
            Player.GetPlayer().Inventory.AddPowerup(Assets.powerups[index], index);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4)) {
            Player.GetPlayer().Inventory.AddKey(1);
        }
        if (Input.GetKeyDown(KeyCode.Alpha5)) {
            Player.GetPlayer().Inventory.AddCoin(1);
        }
    }
    void Start()
    {
        Collider[] inside = Physics.OverlapSphere(transform.position, 1);
        for (int i = 0; i < inside.Length; i++) {
            if (inside[i].gameObject.tag == "Room") {
                Room room = inside[i].GetComponent<Room>();
                room.Init(new System.Random());
                room.OnPlayerEnter(transform.root.GetComponent<Player>());
            }
        }
    }
}
