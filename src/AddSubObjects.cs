/*
 * Spawns a child from each prefab listed in AddableSubObjects during Awake, optionally placing
 * every child at this object's position.
 */
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using Sirenix.OdinInspector;

public class AddSubObjects : MonoBehaviour {

    [SerializeField] GameObject[] AddableSubObjects;

    [SerializeField] bool centerToObject;

    public void Awake () {
        for (int i = 0; i < AddableSubObjects.Length; i++) {
            // Passing true keeps the prefab's own world position instead of treating it as local
            // to this parent.
            GameObject instance = Instantiate(AddableSubObjects[i], transform, true);
            if(centerToObject) {
                instance.transform.position = transform.position;
            }
        }
    }
}
