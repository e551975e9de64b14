using System.Collections;
using UnityEngine;

public class LootFeedback_HitFlash : AppBase, IListenToInventory
{
    // Configure
    [SerializeField]
    private Renderer renderer;  // We need reference of this since it changes at run-time

    // Assigned at start
    private Material startMaterial;
    private Material flashMaterial;  // We save this material so we can simply modify parameters each time, no memory allocation

    [SerializeField]
    private float hitIntensityMultiplier = 1f;

    // Validations
#if UNITY_EDITOR
    void OnValidate()
    {
        if (renderer == null)
        {
            renderer = GetComponentInChildren<Renderer>();  // Assigning could fail since not all objects have renderer available, such as script holder, don't want error outputs at editor time
        }
    }
#endif
    // Awake
    void Awake()
    {
        if (renderer != null)
        {
            startMaterial = renderer.material;  // Save arguments we don't want to lose
            flashMaterial = new Material(startMaterial);  // Create app instance of material
            flashMaterial.shader = Assets.hitShader;  // We do this because a game object won't always have the hit shader applied if not added to Assets
        }
    }

    //flash on hit coroutine
    IEnumerator hitFlash()
    {
        // Apply new material
        renderer.material = flashMaterial;

        // Animation loop
        float time = 0.0f;
        float factorIntensity = 0f;
        float speed = 0.05f;

        // Wait until full flash
        while (time < 0.5f)
        {
            // Update material
            flashMaterial.SetFloat("_Factor", factorIntensity);

            // Increment
            time += Time.deltaTime * speed * Config.hitFlashTime;
            factorIntensity += Time.deltaTime * speed * (Config.hitFlashIntensity * hitIntensityMultiplier);
            yield return null;
        }

        // Wait until no flash
        while (time < 1f)
        {
            // Update material
            flashMaterial.SetFloat("_Factor", factorIntensity);

            // Increment
            time += Time.deltaTime * speed * Config.hitFlashTime;
            factorIntensity -= Time.deltaTime * speed * (Config.hitFlashIntensity * hitIntensityMultiplier);
            yield return null;
        }
        
        // Apply old material
        renderer.material = startMaterial;
    }

    //this is here to flash on retrieving powerups
    #region IListenToInventory
    public void OnKeyCountChange(int _keyCount) {}
    public void OnCoinCountChange(int _coinCount) {}
    public void OnRetrievePowerup(Powerup_Data _data, bool _fromSave)
    {
        if (!_fromSave && renderer != null)
        {
            StartCoroutine(hitFlash());
        }
    }
    #endregion
}
