/*
 * Builds objects and components in code the way the editor would hold them. Obj and UI create
 * named objects. Add and Set fill inspector fields through Host.Set from name, value pairs. The
 * collider, renderer, image, button and audio helpers each add one component and return it for
 * chaining. Art keeps one placeholder asset per name for the whole run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Short hands for building objects the way the editor holds them: named objects, components
    /// with their inspector fields, and blank placeholder art.
    /// </summary>
    public static class Make
    {
        /// <summary>
        /// Keyed by name alone, so every Art call with the same name returns the same object.
        /// </summary>
        static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();

        /// <summary>A named placeholder clip, sprite, material or shader with no data.</summary>
        public static T Art<T>(string name) where T : Object
        {
            if (!art.TryGetValue(name, out var found))
            {
                // Materials get the cached "Standard" placeholder shader; every other type comes
                // from its parameterless constructor.
                found = typeof(T) == typeof(Material) ? new Material(Art<Shader>("Standard")) : (Object)Activator.CreateInstance(typeof(T));
                found.name = name;
                art[name] = found;
            }
            return (T)found;
        }

        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true, string tag = null)
        {
            var go = new GameObject(name);
            // The object is parented with worldPositionStays false and then given localPosition,
            // so x, y and z are relative to the parent.
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            if (tag != null) go.tag = tag;
            // Activation comes last, after the parent and tag are set.
            go.SetActive(active);
            return go;
        }

        public static GameObject UI(string name, Transform parent = null, bool active = true)
        {
            var go = Obj(name, parent, active: active);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>Adds the component and sets its inspector fields, given as name, value pairs.</summary>
        public static T Add<T>(this GameObject go, params object[] fields) where T : Component
        {
            var c = go.AddComponent<T>();
            return Set(c, fields);
        }

        public static T Set<T>(T target, params object[] fields)
        {
            // Even entries are field names and odd entries their values, so ("price", 3) sets
            // price to 3.
            for (int i = 0; i < fields.Length; i += 2) Host.Set(target, (string)fields[i], fields[i + 1]);
            return target;
        }

        public static GameObject Turn(this GameObject go, float yaw)
        {
            // Replaces any earlier rotation with a pure yaw about the y axis.
            go.transform.localRotation = Quaternion.Euler(0, yaw, 0);
            return go;
        }

        public static BoxCollider Box(this GameObject go, float sx, float sy, float sz, float cy = 0, bool trigger = false, float cz = 0)
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(sx, sy, sz);
            // The centre can be offset only in y and z; x stays 0.
            box.center = new Vector3(0, cy, cz);
            box.isTrigger = trigger;
            return box;
        }

        public static SphereCollider Sphere(this GameObject go, float radius, bool trigger = true, float cy = 0)
        {
            var sphere = go.AddComponent<SphereCollider>();
            sphere.radius = radius;
            sphere.center = new Vector3(0, cy, 0);
            sphere.isTrigger = trigger;
            return sphere;
        }

        public static T Mesh<T>(this GameObject go, string material) where T : Renderer
        {
            var r = go.AddComponent<T>();
            // Renderers that name the same material share one cached instance.
            r.material = Art<Material>(material);
            return r;
        }

        public static UnityEngine.UI.Image Image(this GameObject go, string sprite = null)
        {
            var image = go.AddComponent<UnityEngine.UI.Image>();
            if (sprite != null) image.sprite = Art<Sprite>(sprite);
            return image;
        }

        public static UnityEngine.UI.Button Button(this GameObject go, Object target, string method, bool argument = false)
        {
            // The button's image uses a sprite named after the object itself.
            go.Image(go.name);
            var button = go.AddComponent<UnityEngine.UI.Button>();
            // Wired as a persistent listener that calls method on target, with argument as the
            // call's bool.
            Host.AddPersistentListener(button.onClick, target, method, argument);
            return button;
        }

        public static AudioSource Audio(this GameObject go, string clip = null)
        {
            var source = go.AddComponent<AudioSource>();
            if (clip != null) source.clip = Art<AudioClip>(clip);
            return source;
        }

        public static ParticleSystem Particles(string name, Transform parent, bool active = true) => Obj(name, parent, active: active).Add<ParticleSystem>();
    }
}
