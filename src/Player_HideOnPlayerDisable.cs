/*
 * Copies the player's active state onto this object, skipping the call once the component is
 * destroyed.
 */
using UnityEngine;

public class Player_HideOnPlayerDisable : MonoBehaviour, IReactToPlayer
{
    public void OnSetActive(bool _set)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null.
        if (this != null)
            gameObject.SetActive(_set);
    }
}
