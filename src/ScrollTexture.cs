using UnityEngine;

/// <summary>
/// Scrolls the texture of this object's renderer, e.g. the moving menu background.
/// </summary>
public class ScrollTexture : MonoBehaviour
{
    [SerializeField]
    private Vector2 speed;

    private Renderer textureRenderer;

    private void Awake()
    {
        textureRenderer = GetComponent<Renderer>();
    }

    private void Update()
    {
        textureRenderer.material.mainTextureOffset += speed * Time.deltaTime;
    }
}
