// Stand-in for Unity: Resources and AssetBundle over plain files, and the assets they give (TextAsset,
// AudioClip, Sprite, and GameObject templates read from layout files: one object a line, two spaces of
// indent a level, the object's name and then the simple type names of its components).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_Text;

        internal TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }
    }

    public static class Resources
    {
        // Resources/ beside the program.
        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return AssetFiles.Load(Root, path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return AssetFiles.Load(Root, path, typeof(T)) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return AssetFiles.LoadAll<T>(Path.Combine(Root, path));
        }
    }

    // A folder under Application.streamingAssetsPath read the way Resources reads its folder.
    public sealed class AssetBundle : Object
    {
        private string m_Folder;

        private AssetBundle()
        {
        }

        /// <summary>
        /// This takes a folder, while Unity's LoadFromFile reads a bundle archive file; a missing
        /// folder gives null.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path))
                return null;
            AssetBundle bundle = new AssetBundle();
            bundle.m_Folder = path;
            bundle.name = Path.GetFileName(path.TrimEnd('/', '\\'));
            return bundle;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return AssetFiles.LoadAll<T>(m_Folder);
        }
    }

    internal static class AssetFiles
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        private static bool IsText(string ext)
        {
            // Only .json and .txt count as text when no type is asked for; Unity also imports
            // other extensions, such as .bytes, .csv and .xml, as TextAsset.
            return ext == ".json" || ext == ".txt";
        }

        private static bool IsAudio(string ext)
        {
            return ext == ".mp3" || ext == ".ogg" || ext == ".wav";
        }

        // <root>/<path>.<ext>: a layout, a text, or (by the type asked for, else by extension) a clip or sprite.
        internal static Object Load(string root, string path, Type wanted)
        {
            string full = Path.Combine(root, path);
            string dir = Path.GetDirectoryName(full);
            string baseName = Path.GetFileName(full);
            if (!Directory.Exists(dir))
                return null;
            List<string> files = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(f) == baseName)
                    files.Add(f);
            }
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                Object asset = LoadFile(f, wanted);
                if (asset != null && (wanted == null || wanted.IsInstanceOfType(asset)))
                    return asset;
            }
            return null;
        }

        internal static T[] LoadAll<T>(string folder) where T : Object
        {
            List<T> result = new List<T>();
            if (Directory.Exists(folder))
            {
                string[] files = Directory.GetFiles(folder);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                {
                    T asset = LoadFile(f, typeof(T)) as T;
                    if (asset != null)
                        result.Add(asset);
                }
            }
            return result.ToArray();
        }

        private static Object LoadFile(string file, Type wanted)
        {
            if (wanted == typeof(Object))
                wanted = null;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string kind;
            if (ext == ".prefab")
                kind = "prefab";
            else if (wanted == typeof(TextAsset) || (wanted == null && IsText(ext)))
                kind = "text";
            else if (wanted == typeof(AudioClip) || (wanted == null && IsAudio(ext)))
                kind = "audio";
            else if (wanted == typeof(Sprite) || wanted == null)
                kind = "sprite";
            else
                return null;
            string key = kind + "|" + Path.GetFullPath(file);
            Object asset;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out asset) && asset)
                    return asset;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            switch (kind)
            {
                case "prefab":
                    asset = ReadLayout(file);
                    break;
                case "text":
                    asset = new TextAsset(File.ReadAllText(file, Encoding.UTF8));
                    break;
                case "audio":
                    // The file is never read, so the clip has no samples or length, unlike Unity,
                    // which decodes the audio.
                    asset = new AudioClip();
                    break;
                default:
                    // The file is never read, so this Sprite holds no image, unlike a Unity
                    // Sprite. When no type is asked for, any extension not matched above ends up
                    // here.
                    asset = new Sprite();
                    break;
            }
            if (asset == null)
                return null;
            asset.name = name;
            lock (s_Cache)
                s_Cache[key] = asset;
            return asset;
        }

        // A layout file: a GameObject template outside the scene.
        private static GameObject ReadLayout(string file)
        {
            List<GameObject> stack = new List<GameObject>();
            GameObject root = null;
            foreach (string raw in File.ReadAllLines(file, Encoding.UTF8))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0)
                    continue;
                int spaces = 0;
                while (spaces < line.Length && line[spaces] == ' ')
                    spaces++;
                int depth = spaces / 2;
                string[] tokens = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (root != null && depth == 0)
                {
                    Debug.LogError("layout " + file + ": a second root object " + tokens[0]);
                    continue;
                }
                if (depth > stack.Count)
                {
                    Debug.LogError("layout " + file + ": " + tokens[0] + " is indented too far");
                    depth = stack.Count;
                }
                GameObject go = new GameObject(tokens[0], true);
                if (depth == 0)
                    root = go;
                else
                {
                    go.transform.SetParent(stack[depth - 1].transform, false);
                    go.m_Template = false;
                }
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go);
                for (int i = 1; i < tokens.Length; i++)
                {
                    Type t = FindComponentType(tokens[i]);
                    if (t == null)
                        Debug.LogError("layout " + file + ": unknown component type " + tokens[i] + " on " + tokens[0]);
                    else if (t != typeof(Transform))
                        go.AddComponent(t);
                }
            }
            return root;
        }

        // A component type by its simple name, in the loaded assemblies.
        internal static Type FindComponentType(string typeName)
        {
            lock (s_Types)
            {
                Type found;
                if (s_Types.TryGetValue(typeName, out found))
                    return found;
                Assembly entry = Assembly.GetEntryAssembly();
                if (entry != null)
                {
                    foreach (AssemblyName reference in entry.GetReferencedAssemblies())
                    {
                        try { Assembly.Load(reference); } catch (Exception) { }
                    }
                }
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t != null && t.Name == typeName && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                        {
                            found = t;
                            break;
                        }
                    }
                    if (found != null)
                        break;
                }
                if (found != null)
                    s_Types[typeName] = found;
                return found;
            }
        }
    }
}
