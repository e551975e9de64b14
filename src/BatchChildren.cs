/*
 * Static-batches the meshes under this object when it wakes.
 */
using UnityEngine;

public class BatchChildren : MonoBehaviour
{
    void Awake()
    {
        StaticBatchingUtility.Combine(gameObject);
    }
}
