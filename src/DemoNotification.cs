using UnityEngine;

public class DemoNotification : MonoBehaviour
{
    //Shows the notification only when the saved level is 1
    public void Awake()
    {
        // Awake runs only if the object starts active, so it must be enabled in the scene.
        if (PlayerPrefs.GetInt("lv") == 1)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
