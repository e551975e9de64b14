/*
 * Turns a press on an on-screen button into a Player attack or roll, chosen by the serialized
 * action, and enlarges the child icon while pressed, restoring it on release.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class UI_Button : MonoBehaviour,IPointerDownHandler, IPointerUpHandler
{
    private Player player;

    [SerializeField]
    private Action action;

    private Rect rect;
    private Image icon;

    private bool holding;

    void Awake()
    {
        // Player is read from the hierarchy root, so a press fails unless the button sits under a
        // Player object.
        player = transform.root.GetComponent<Player>();
        
        icon = GetComponentInChildren<Image>();
    }

    public static Rect RectTransformToScreenSpace(RectTransform transform)
    {
        // Treats the world position as the rect's centre and offsets by half the scaled size.
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        return new Rect((Vector2)transform.position - (size * 0.5f), size);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        holding = false;
        icon.gameObject.transform.localScale = Vector3.one;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        holding = true;
        icon.gameObject.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);

        switch (action)
        {
            case Action.Attack:
                player.Attack();
                break;

            case Action.Roll:
                player.Roll();
                break;

            

            default:
                break;
        }
    }

    /// <summary>
    /// Attack is the zero value, so an unset serialized field means Attack.
    /// </summary>
    public enum Action {
        Attack,
        Roll
    }
}
