using UnityEngine;

public class SetDoor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    	// Needs a Door on this object and forces it to the Treasure type.
    	Door door = this.gameObject.GetComponent<Door>();
    	door.SetType(RoomType.Treasure);
    }
}
