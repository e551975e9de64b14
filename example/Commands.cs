/*
 * Turns one text command into input on the running game and prints reports of what it shows.
 * Execute strips comments, splits the line and dispatches on the first word. Stick and Press raise
 * pointer events directly on components found through Host. Show, Grid, SceneTree and Value build
 * text reports, which Execute prints with Host.Print. Find prints a note when no object matches,
 * while Object stays silent.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The player's side of the start: one command a line, handed in as Unity's input and event
    /// system would, and what the game shows printed.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Parses with the invariant culture, so "0.5" reads the same under any locale; text that
        /// is not a number throws.
        /// </summary>
        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        public static void Execute(string line)
        {
            // Everything from the first '#' on is dropped, so a line may end in a note; a line
            // that starts with '#' becomes empty and returns at the word check.
            int hash = line.IndexOf('#');
            if (hash >= 0) line = line.Substring(0, hash);
            // At most three words, and the third keeps the rest of the line with its spaces: "send
            // Door Open Now" gives "send", "Door", "Open Now". Repeated spaces produce no empty
            // words.
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            // arg is the whole remainder after the command word, so names with spaces work for
            // press, show and type: "show Main Camera" gives arg "Main Camera", while words[1] is
            // only "Main".
            string arg = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
            switch (words[0])
            {
                case "wait": Host.Run(Number(words[1])); break;
                case "stick": Stick(Number(words[1]), Number(words[2])); break;
                case "press": Press(arg); break;
                // KeyCode digits are consecutive, so "key 3" gives KeyCode.Alpha3; Host.Frame then
                // follows the press.
                case "key": Host.Press(KeyCode.Alpha0 + int.Parse(words[1])); Host.Frame(); break;
                // An empty arg becomes a null name, so Object returns null and the ?. chain sets
                // nothing. Otherwise the text goes to the TMP_InputField on the object named
                // "Seed", and nothing is set if that object or field is missing.
                case "type": Object(arg == "" ? null : "Seed")?.GetComponent<TMP_InputField>()?.Let(f => f.text = arg); break;
                case "pause": Host.ApplicationPause(true); break;
                // The target name is a single word; the message name is the rest of the line.
                case "send": Find(words[1])?.SendMessage(words[2]); break;
                case "show": var go = Find(arg); if (go != null) Host.Print(Show(go)); break;
                case "scene": Host.Print(SceneTree()); break;
                default: Host.Print($"unknown command: {words[0]}"); break;
            }
        }

        /// <summary>
        /// Runs an action on a value inside an expression, which lets the type command assign
        /// through a ?. chain.
        /// </summary>
        static void Let<T>(this T value, Action<T> action) => action(value);

        /// <summary>
        /// Unlike Find, returns null for a null name and prints nothing when no object matches.
        /// </summary>
        static GameObject Object(string name) => name == null ? null : Host.Find(name);

        /// <summary>
        /// Prints a note when no active object matches, so commands that use it report the miss and
        /// then do nothing.
        /// </summary>
        static GameObject Find(string name)
        {
            var go = Host.Find(name);
            if (go == null) Host.Print($"no active object named {name}");
            return go;
        }

        /// <summary>Touches the joystick and drags it to x, y (-1..1); 0 0 lets go.</summary>
        static void Stick(float x, float y)
        {
            // Takes the first UI_Joystick among Host.Objects that is active and enabled.
            var joystick = Host.Objects.Select(o => o.GetComponent<UI_Joystick>()).FirstOrDefault(j => j != null && j.isActiveAndEnabled);
            if (joystick == null) { Host.Print("no joystick"); return; }
            // The joystick's rect supplies both the touch point and the travel: a full deflection
            // reaches half the rect's width from its position.
            var rect = (RectTransform)Host.Get(joystick, "rect");
            // Zero on both axes releases the stick at the rect's position instead of dragging it.
            if (x == 0 && y == 0) { joystick.OnPointerUp(new PointerEventData { position = rect.position }); return; }
            Vector2 start = rect.position;
            // Each non-zero call presses at the rect's position and then drags to that position
            // plus (x, y) times half the width. With the player's 200-wide joystick at (150, 150),
            // "stick 1 0" drags to (250, 150).
            joystick.OnPointerDown(new PointerEventData { position = start });
            joystick.OnDrag(new PointerEventData { position = start + new Vector2(x, y) * (rect.sizeDelta.x * 0.5f) });
        }

        /// <summary>Pointer down and up on the object, then its button's click.</summary>
        static void Press(string name)
        {
            var go = Find(name);
            if (go == null) return;
            // A single event, placed at the object's position, is shared by every down and up
            // handler.
            var data = new PointerEventData { position = go.transform.position };
            foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            var button = go.GetComponent<Button>();
            // No pointer-click event is sent, so onClick is invoked directly. A disabled or
            // non-interactable button is skipped, as with the game-over buttons built with
            // interactable false.
            if (button != null && button.enabled && button.interactable) button.onClick.Invoke();
        }

        /// <summary>
        /// Formats a value on one line for Show. depth counts nesting, so expansion of serialized
        /// fields stops below the third level.
        /// </summary>
        static string Value(object v, int depth = 0)
        {
            switch (v)
            {
                case null: return "null";
                // Unity objects print by name, which also keeps referenced objects from being
                // expanded; a destroyed object compares equal to null and prints "null".
                case Object o: return o == null ? "null" : o.name;
                case string s: return "\"" + s + "\"";
                // Floats keep at most two decimals: 1.5 prints "1.5", 0.333 prints "0.33" and 2
                // prints "2".
                case float f: return f.ToString("0.##", CultureInfo.InvariantCulture);
                // Arrays of two or more dimensions print only their sizes, for example "[7x7
                // grid]".
                case Array a when a.Rank > 1: return $"[{string.Join("x", Enumerable.Range(0, a.Rank).Select(a.GetLength))} grid]";
                case IEnumerable e when !(v is string): return "[" + string.Join(", ", e.Cast<object>().Select(x => Value(x, depth + 1))) + "]";
            }
            var type = v.GetType();
            // Primitives, enums and UnityEngine-namespace types such as Vector3 use ToString, as
            // does anything nested more than two levels down.
            if (type.IsPrimitive || type.IsEnum || type.Namespace == "UnityEngine" || depth > 2) return v.ToString();
            var fields = Host.SerializedFields(v);
            // Any other object lists its serialized fields as {name: value}; an object with no
            // such fields falls back to ToString.
            return fields.Length == 0 ? v.ToString() : "{" + string.Join(", ", fields.Select(f => f.Name + ": " + Value(f.GetValue(v), depth + 1))) + "}";
        }

        /// <summary>
        /// The object's place and state, and each component's serialized fields and public properties;
        /// below a renderer its material's shader and colour, an animator's state, whether particles play.
        /// </summary>
        public static string Show(GameObject go)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"{go.name} at {go.transform.position} facing {go.transform.forward}, active {go.activeSelf}, in hierarchy {go.activeInHierarchy}, tag {go.tag}");
            foreach (var c in go.GetComponents<Component>())
            {
                sb.Append("  ").Append(c.GetType().Name).Append(c is Behaviour b && !b.enabled ? " (disabled)" : "").Append(':');
                foreach (var f in Host.SerializedFields(c)) sb.Append(' ').Append(f.Name).Append('=').Append(Value(f.GetValue(c))).Append(';');
                // Walks the type and its bases until it reaches one of the listed engine or shared
                // base types, so only properties the component's own classes declare appear. Every
                // component's chain reaches Component, which ends the walk.
                for (var t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(AppBase) && t != typeof(Transform); t = t.BaseType)
                    foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.GetIndexParameters().Length == 0 && p.CanRead))
                    {
                        object value;
                        // A getter that throws is skipped rather than ending the report.
                        try { value = p.GetValue(c); } catch { continue; }
                        sb.Append(' ').Append(p.Name).Append('=').Append(Value(value)).Append(';');
                    }
                sb.AppendLine();
                if (c is Renderer r && r.material != null) sb.AppendLine($"    material {r.material.name}: shader {Value(r.material.shader)}, colour {r.material.color}");
                if (c is Animator animator) sb.AppendLine($"    state \"{animator.state}\"");
                if (c is ParticleSystem particles) sb.AppendLine($"    playing {particles.isPlaying}");
            }
            // Lists only active children. Each shows its Text or TMP_Text in quotes, or failing
            // that its Image sprite name in brackets.
            var children = go.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t =>
                t.name + (t.GetComponent<Text>() is Text text ? " \"" + text.text + "\"" : t.GetComponent<TMP_Text>() is TMP_Text tmp ? " \"" + tmp.text + "\""
                    : t.GetComponent<Image>()?.sprite is Sprite sprite ? " [" + sprite.name + "]" : "")).ToList();
            if (children.Count > 0) sb.AppendLine("  children: " + string.Join(", ", children));
            // GetComponentsInChildren includes go itself and, by default, only active objects.
            foreach (var grid in go.GetComponentsInChildren<GridLayoutGroup>()) Grid(sb, grid);
            return sb.ToString().TrimEnd();
        }

        /// <summary>A grid's cells in rows: each cell's label or sprite and its open doors (&lt; ^ &gt; v), '.' where nothing shows.</summary>
        static void Grid(StringBuilder sb, GridLayoutGroup grid)
        {
            // Only cells active in the hierarchy count, so the inactive Cell templates are left
            // out.
            var cells = grid.transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).Select(t =>
            {
                var image = t.GetComponent<Image>();
                // A fully transparent image prints as '.'.
                if (image != null && image.color.a == 0) return ".";
                string label = t.GetComponentInChildren<Text>()?.text ?? "";
                // An empty label falls back to the sprite name, or to nothing; a label starting
                // with "x:" prints as '.'.
                if (label == "" || label.StartsWith("x:")) label = label == "" ? image?.sprite?.name ?? "" : ".";
                var doors = t.Cast<Transform>().Where(d => d.name.StartsWith("Door")).ToList();
                // Doors map by their order among the Door children: first '<', second '^', third
                // '>', fourth 'v', and only active doors print. With Door0 and Door2 active, the
                // cell gets "[<>]".
                string open = string.Concat(doors.Select((d, k) => d.gameObject.activeSelf ? "<^>v"[k % 4].ToString() : ""));
                return label + (open.Length > 0 ? "[" + open + "]" : "");
            }).ToList();
            // constraintCount sets the row length, with a minimum of 1. Forty-nine cells with 7
            // columns print as 7 rows, each cell padded to 14 characters.
            int columns = Math.Max(1, grid.constraintCount);
            sb.AppendLine($"  {grid.name} grid, anchored at {((RectTransform)grid.transform).anchoredPosition}:");
            for (int i = 0; i < cells.Count; i += columns)
                sb.AppendLine("    " + string.Join(" ", cells.Skip(i).Take(columns).Select(c => c.PadRight(14))));
        }

        /// <summary>The active objects of every loaded scene as a tree, with positions.</summary>
        public static string SceneTree()
        {
            var sb = new StringBuilder();
            foreach (var scene in Host.LoadedScenes)
            {
                sb.AppendLine($"scene {scene.name}");
                foreach (var root in scene.GetRootGameObjects()) Tree(sb, root.transform, 1);
            }
            return sb.ToString().TrimEnd();
        }

        static void Tree(StringBuilder sb, Transform t, int depth)
        {
            // An inactive object is skipped together with its whole subtree.
            if (!t.gameObject.activeInHierarchy) return;
            // Indents two spaces per level, and roots start at level one.
            sb.Append(' ', depth * 2).Append(t.gameObject.name).Append(' ').AppendLine(t.position.ToString());
            foreach (Transform child in t) Tree(sb, child, depth + 1);
        }
    }
}
