/*
 * Holds a scene name in serialized data, hidden from the inspector, and converts to that string
 * wherever a string is expected.
 */
using System;
using UnityEngine;

[Serializable]
public class SceneField : ISerializationCallbackReceiver {

    [SerializeField, HideInInspector]
    private string sceneName = string.Empty;

    public static implicit operator string(SceneField sceneField)
    {
        // Converting a null SceneField throws, since it reads the field directly.
        return sceneField.sceneName;
    }

    public void OnBeforeSerialize()
    {

    }

    public void OnAfterDeserialize()
    {

    }
}
