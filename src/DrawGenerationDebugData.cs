/*
 * References for one debug tile: background image, label and door images.
 */
using UnityEngine;
using UnityEngine.UI;

public class DrawGenerationDebugData : MonoBehaviour {
    public Image image;
    public Text text;
    public Image[] doorImages;
}
