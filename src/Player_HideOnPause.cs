/*
 * Hides this object while paused; with showOnPause set, it shows the object only while paused.
 */
using UnityEngine;

public class Player_HideOnPause : MonoBehaviour, IReactToPause
{
    [SerializeField]
    private bool showOnPause;

    public void OnSetGamePaused(bool _set)
    {
        if (showOnPause)
            _set = !_set;
        gameObject.SetActive(!_set);
    }
}
