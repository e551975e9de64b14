/*
 * Invokes OnPressedEvent, when it has subscribers, whenever a pointer is pressed on this object.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using System;

public class InputField : MonoBehaviour, IPointerDownHandler {

    
    public Action OnPressedEvent;

    public void OnPointerDown(PointerEventData data)
    {
        if (OnPressedEvent != null) OnPressedEvent();
    }

}
