// Stand-in for UnityEngine's built-in components and assets: renderers, materials, audio, animation, particles, rigidbody, camera, canvas.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object { }
    public class Sprite : Object { }
    public class Shader : Object { }

    /// <summary>Holds no geometry, so combining keeps nothing.</summary>
    public class Mesh : Object
    {
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) { }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    [Serializable]
    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public bool enableInstancing;
        public Vector2 mainTextureOffset;
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? "Material"; }
        public Material(Material source) { name = source.name; shader = source.shader; color = source.color; enableInstancing = source.enableInstancing; }
        /// <summary>
        /// Only _Color is kept, and it goes into color. Unity's material stores any named color
        /// property.
        /// </summary>
        public void SetColor(string property, Color value) { if (property == "_Color") color = value; }
        /// <summary>No shader reads its properties, so none is kept.</summary>
        public void SetFloat(string property, float value) { }
    }

    /// <summary>No material instancing: material and sharedMaterial are the one slot.</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public bool isPartOfStaticBatch;
        [SerializeField] Material m_Material;
        public Material material { get => m_Material; set => m_Material = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public Material[] sharedMaterials => m_Material == null ? new Material[0] : new[] { m_Material };
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// This returns sharedMesh itself and creates a mesh only when none is set. Unity's getter
        /// instead gives the filter its own copy of a shared mesh.
        /// </summary>
        public Mesh mesh { get => sharedMesh ?? (sharedMesh = new Mesh { name = "Mesh" }); set => sharedMesh = value; }
    }

    public class TextMesh : Component { public string text = ""; }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.objects.Where(o => o.live && o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>Prints each clip it starts, as the speaker would play it, unless all sound is muted.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public void Play() { if (clip != null) Say(clip); }
        public void PlayOneShot(AudioClip oneShot) { if (oneShot != null) Say(oneShot); }
        /// <summary>
        /// Does nothing, since Play here only prints. Unity's Stop halts the clip that is playing.
        /// </summary>
        public void Stop() { }
        void Say(AudioClip c) { if (AudioListener.volume > 0) Host.Print($"[sound] {name}: {c.name}"); }
    }

    public class AnimationClip : Object { public float length = 1; }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public float length = 1;
        public float time;
        public float speed = 1;
        [NonSerialized] internal bool playing;
        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
    }

    /// <summary>Named clips with a length that advance each frame and stop past either end.</summary>
    public class Animation : Behaviour, ITick
    {
        public List<AnimationState> states = new List<AnimationState>();
        public AnimationState this[string clipName] => states.FirstOrDefault(s => s.name == clipName);
        public bool isPlaying => states.Any(s => s.playing);
        public void AddClip(AnimationClip clip, string newName) => states.Add(new AnimationState { name = newName, length = clip.length });
        public bool Play() => states.Count > 0 && Play(states[0].name);
        public bool Play(string clipName)
        {
            var s = this[clipName];
            if (s == null) return false;
            foreach (var other in states) other.playing = false;
            s.playing = true;
            return true;
        }
        public void Stop() { foreach (var s in states) { s.playing = false; s.time = 0; } }
        void ITick.Tick(float deltaTime)
        {
            if (!enabled) return;
            foreach (var s in states.Where(x => x.playing))
            {
                s.time += deltaTime * s.speed;
                if (s.time > s.length || s.time < 0) { s.time = Mathf.Clamp(s.time, 0, s.length); s.playing = false; }
            }
        }
    }

    /// <summary>Keeps its parameters and the state last played.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] public Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] public string state = "";
        public void SetFloat(string n, float v) => parameters[n] = v;
        public void SetBool(string n, bool v) => parameters[n] = v;
        /// <summary>
        /// The transition duration is ignored and the state switches at once. Unity blends between
        /// the states over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) => state = stateName;
        public void PlayInFixedTime(string stateName) => state = stateName;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] public bool isPlaying;
        public void Play() => Play(true);
        /// <summary>
        /// withChildren is ignored. Unity also plays the child particle systems when it is true.
        /// </summary>
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() => isPlaying = false;
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>Holds its flags; always asleep, so a force moves nothing.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public void AddForce(Vector3 force, ForceMode mode) { }
        public bool IsSleeping() => true;
    }
}
