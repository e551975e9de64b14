// Stand-in for Odin Inspector (Sirenix.OdinInspector): the inspector attributes the scripts carry, which change nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    public enum InlineEditorModes { GUIOnly, GUIAndHeader, GUIAndPreview, SmallPreview, LargePreview, FullEditor }

    /// <summary>
    /// Constructors here drop their arguments; Odin's attributes keep them, such as the tab name
    /// and the condition.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TabGroupAttribute : Attribute { public TabGroupAttribute(string tab) { } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class AssetListAttribute : Attribute { public string Path; public bool AutoPopulate; }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class InlineEditorAttribute : Attribute
    {
        public bool DrawHeader = true, DrawGUI = true;
        public InlineEditorAttribute(InlineEditorModes mode) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class EnableIfAttribute : Attribute { public EnableIfAttribute(string condition) { } }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute { public ButtonAttribute(string name) { } }
}
