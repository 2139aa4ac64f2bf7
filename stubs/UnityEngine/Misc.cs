// Plain stand-in of the Unity engine, not Unity's code: layers and tags from
// ProjectSettings/TagManager.asset, the log, flags and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
        public static implicit operator int(LayerMask mask) { return mask.value; }

        /// <summary>The layer's index, or -1 when neither built in nor in the project's settings.</summary>
        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(ProjectSettings.Layers, layerName);
        }
    }

    /// <summary>The tags and layers of ProjectSettings/TagManager.asset, found by walking up from the program's folder.</summary>
    static class ProjectSettings
    {
        static readonly string[] builtInTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
        static List<string> tags;
        static string[] layers;

        internal static string[] Layers
        {
            get
            {
                Load();
                return layers;
            }
        }

        internal static bool IsTag(string tag)
        {
            Load();
            return Array.IndexOf(builtInTags, tag) >= 0 || tags.Contains(tag);
        }

        static void Load()
        {
            if (layers != null)
                return;
            string[] lines = new string[0];
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "ProjectSettings", "TagManager.asset");
                if (File.Exists(path))
                {
                    lines = File.ReadAllLines(path);
                    break;
                }
            }
            tags = ReadList(lines, "tags");
            layers = new string[32];
            layers[0] = "Default";
            layers[1] = "TransparentFX";
            layers[2] = "Ignore Raycast";
            layers[4] = "Water";
            layers[5] = "UI";
            List<string> named = ReadList(lines, "layers");
            for (int i = 0; i < named.Count && i < layers.Length; i++)
            {
                if (named[i].Length > 0)
                    layers[i] = named[i];
            }
        }

        /// <summary>The "- item" lines that follow "key:".</summary>
        static List<string> ReadList(string[] lines, string key)
        {
            List<string> items = new List<string>();
            int i = Array.FindIndex(lines, line => line.Trim() == key + ":");
            if (i < 0)
                return items;
            for (i++; i < lines.Length && lines[i].TrimStart().StartsWith("-"); i++)
                items.Add(lines[i].Trim().Substring(1).Trim());
            return items;
        }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
    }

    public static class Debug
    {
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public enum HideFlags
    {
        None = 0,
        DontSave = 52,
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteAlways : Attribute { }
}
