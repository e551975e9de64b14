/*
 * Nests two input enums, for axes and actions, each defaulting to None.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class EInput : MonoBehaviour
{
    public enum Axis { None, Move, Aim }

    public enum Action { None,Jump,Attack };
}
