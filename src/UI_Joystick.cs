/*
 * Floating on-screen joystick: a press moves the base under the finger, a drag keeps the knob
 * within half the base width and sends Player a scaled direction, and release restores the base
 * and zeroes input.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using System;
using UnityEngine.UI;


[Serializable]
public class UnityEvent_Input : UnityEngine.Events.UnityEvent<Vector3>
{
}

public class UI_Joystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField]
    private RectTransform knob;

    private Player player;

    [SerializeField]
    private RectTransform rect;

    private float rectHalfSize;
    private Vector2 startPosition;

    public UnityEvent_Input inputEvent;

    void Awake()
    {
        player = transform.root.GetComponent<Player>();
        // Only the width sets the radius, so the base is treated as circular.
        rectHalfSize = rect.sizeDelta.x * 0.5f;
        startPosition = rect.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        
        Vector2 position = Vector2.ClampMagnitude(eventData.position - (Vector2)rect.position, rectHalfSize);
        knob.anchoredPosition = position;
        // Dead zone: with radius 100, a 15-unit offset gives 0.15 and sends zero, while 60 sends a
        // vector of length 0.6.
        if (position.magnitude / rectHalfSize > 0.2f)
            player.RecieveInput(position.normalized * (position.magnitude / rectHalfSize));
        else
            player.RecieveInput(Vector2.zero);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        rect.position = startPosition;
        knob.anchoredPosition = Vector2.zero;
        player.RecieveInput(Vector2.zero);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        rect.position = eventData.position;
        knob.anchoredPosition = Vector2.ClampMagnitude(eventData.position - (Vector2)rect.position, rectHalfSize);
    }
}
