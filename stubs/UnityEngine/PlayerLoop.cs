// Stand-in for Unity's player loop, and the console that stands in for the screen, touch and the native
// side. Run() runs frames at Application.targetFrameRate in real time and between two frames one command read
// from standard input (click, press, release, drag, type, select, unselect, key, message, wait, screen,
// world, quit); Frame() runs one frame and Execute(line) one command (for tests). Also Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
            public bool done;
        }

        private sealed class DestroyEntry
        {
            public Object target;
            public float time;
        }

        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<DestroyEntry> s_Destroys = new List<DestroyEntry>();
        private static readonly ConcurrentQueue<string> s_Lines = new ConcurrentQueue<string>();
        private static volatile bool s_InputEnded;
        private static volatile bool s_Quit;
        private static float s_WaitUntil;
        private static float s_LastFrame = -1f;

        private static int FrameRate
        {
            // A target of zero or less gives 30 frames a second here, whereas Unity then runs at
            // the platform's default rate.
            get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 30; }
        }

        /// <summary>
        /// Leaving the loop destroys the roots without first sending OnApplicationQuit, which a
        /// Unity player sends to its objects before quitting.
        /// </summary>
        public static void Run()
        {
            s_Quit = false;
            Thread reader = new Thread(ReadInput);
            reader.IsBackground = true;
            reader.Start();
            bool ranCommand = false;
            while (!s_Quit)
            {
                float frameStart = Time.realtimeSinceStartup;
                Frame();
                // End of input quits once the waits are over and a frame has run after the last command.
                if (s_InputEnded && s_Lines.IsEmpty && Time.realtimeSinceStartup >= s_WaitUntil && !ranCommand)
                    break;
                ranCommand = false;
                string line;
                // One command a frame, as a player's taps come between frames.
                if (!s_Quit && Time.realtimeSinceStartup >= s_WaitUntil && s_Lines.TryDequeue(out line))
                {
                    Execute(line);
                    ranCommand = true;
                }
                if (s_Quit)
                    break;
                int sleepMs = (int)((frameStart + 1f / FrameRate - Time.realtimeSinceStartup) * 1000f);
                if (sleepMs > 0)
                    Thread.Sleep(sleepMs);
            }
            // Quitting destroys every object, so OnDestroy runs as it does when a Unity player quits.
            foreach (GameObject root in SceneGraph.roots.ToArray())
                DestroyNow(root);
        }

        private static void ReadInput()
        {
            try
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    s_Lines.Enqueue(line);
            }
            catch (Exception)
            {
            }
            s_InputEnded = true;
        }

        internal static void RequestQuit()
        {
            s_Quit = true;
        }

        public static void Frame()
        {
            float now = Time.realtimeSinceStartup;
            float dt = s_LastFrame < 0f ? 1f / FrameRate : now - s_LastFrame;
            if (dt > 1f / 3f)
                dt = 1f / 3f;
            s_LastFrame = now;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            lock (Input.pending)
            {
                Input.down.Clear();
                Input.down.UnionWith(Input.pending);
                Input.pending.Clear();
            }

            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in SceneGraph.All(true))
            {
                foreach (Component c in go.m_Components)
                {
                    if (c is MonoBehaviour && c.m_Awoken)
                        behaviours.Add((MonoBehaviour)c);
                }
            }

            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.m_Started && IsLive(b))
                {
                    b.m_Started = true;
                    MethodInfo start = SceneGraph.FindMethod(b.GetType(), "Start");
                    if (start != null && start.GetParameters().Length == 0)
                    {
                        IEnumerator routine = SceneGraph.Call(b, start, false, null) as IEnumerator;
                        if (routine != null)
                            b.StartCoroutine(routine);
                    }
                }
            }
            CallAll(behaviours, "Update");
            RunInvokes();
            Coroutine.StepAll();
            CallAll(behaviours, "LateUpdate");
            // OnGUI is called once a frame here, while Unity calls it at least twice a frame, for
            // layout and repaint, and again for input events.
            CallAll(behaviours, "OnGUI");
            RunDestroys();
            Input.down.Clear();
        }

        private static bool IsLive(MonoBehaviour b)
        {
            return !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        private static void CallAll(List<MonoBehaviour> behaviours, string methodName)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.m_Started || !IsLive(b))
                    continue;
                MethodInfo m = SceneGraph.FindMethod(b.GetType(), methodName);
                if (m != null && m.GetParameters().Length == 0)
                    SceneGraph.Call(b, m, false, null);
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string methodName, float time, float repeatRate)
        {
            InvokeEntry e = new InvokeEntry();
            e.target = target;
            e.method = methodName;
            e.time = Time.time + time;
            e.repeat = repeatRate;
            s_Invokes.Add(e);
        }

        internal static void CancelInvoke(MonoBehaviour target, string methodName)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (e.target == (object)target && (methodName == null || e.method == methodName))
                    e.done = true;
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.done || Time.time < e.time)
                    continue;
                if (Object.IsNull(e.target))
                {
                    e.done = true;
                    continue;
                }
                if (e.repeat > 0f)
                    e.time += e.repeat;
                else
                    e.done = true;
                MethodInfo m = SceneGraph.FindMethod(e.target.GetType(), e.method);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                else
                    SceneGraph.Call(e.target, m, false, null);
            }
            s_Invokes.RemoveAll(x => x.done);
        }

        internal static void ScheduleDestroy(Object target, float time)
        {
            DestroyEntry e = new DestroyEntry();
            e.target = target;
            e.time = time;
            s_Destroys.Add(e);
        }

        private static void RunDestroys()
        {
            foreach (DestroyEntry e in s_Destroys.ToArray())
            {
                if (Time.time >= e.time || Object.IsNull(e.target))
                {
                    s_Destroys.Remove(e);
                    DestroyNow(e.target);
                }
            }
        }

        private static void DestroyNow(Object target)
        {
            if (Object.IsNull(target))
                return;
            GameObject go = target as GameObject;
            // Destroying a Transform destroys its whole object in this stub, whereas Unity refuses
            // to destroy a Transform component and logs an error.
            if (go == null && target is Transform)
                go = ((Transform)target).gameObject;
            if (go != null)
            {
                Transform t = go.transform;
                if (t.m_Parent != null)
                    t.m_Parent.m_Children.Remove(t);
                else
                    SceneGraph.roots.Remove(go);
                DestroyTree(go);
                return;
            }
            Component c = target as Component;
            if (c != null)
            {
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
                return;
            }
            target.m_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray())
                DestroyTree(child.m_GameObject);
            foreach (Component c in go.m_Components.ToArray())
                DestroyComponent(c);
            go.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
                return;
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                CancelInvoke(b, null);
                Coroutine.StopAll(b);
                // Only OnDestroy runs here; Unity first calls OnDisable on a behaviour that is
                // enabled and active when it is destroyed.
                if (b.m_Awoken)
                {
                    MethodInfo m = SceneGraph.FindMethod(b.GetType(), "OnDestroy");
                    if (m != null && m.GetParameters().Length == 0)
                        SceneGraph.Call(b, m, false, null);
                }
            }
            c.m_Destroyed = true;
        }

        // ---- the console ----

        private static void Say(string text)
        {
            Debug.Print("[console] " + text);
        }

        public static void Execute(string line)
        {
            if (line == null)
                return;
            string trimmed = line.Trim();
            if (trimmed.Length == 0 || trimmed.StartsWith("#"))
                return;
            string command = trimmed;
            string rest = string.Empty;
            int space = trimmed.IndexOfAny(new char[] { ' ', '\t' });
            if (space >= 0)
            {
                command = trimmed.Substring(0, space);
                rest = trimmed.Substring(space + 1).Trim();
            }
            try
            {
                Run(command, rest);
            }
            catch (Exception e)
            {
                Debug.LogCaught(e);
            }
        }

        private static string[] Split(string rest, int count)
        {
            string[] parts = rest.Split(new char[] { ' ', '\t' }, count, StringSplitOptions.RemoveEmptyEntries);
            return parts;
        }

        private static void Run(string command, string rest)
        {
            GameObject go;
            string[] args;
            switch (command)
            {
                case "click":
                    if ((go = Target(rest)) != null)
                        go.SendMessage("OnClick");
                    break;
                case "press":
                    if ((go = Target(rest)) != null)
                    {
                        SetHovered(go);
                        go.SendMessage("OnPress", true);
                    }
                    break;
                case "release":
                    if ((go = Target(rest)) != null)
                    {
                        go.SendMessage("OnPress", false);
                        SetHovered(null);
                    }
                    break;
                case "drag":
                    args = Split(rest, 3);
                    float dx, dy;
                    if (args.Length < 3 || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dx) || !float.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
                    {
                        Say("usage: drag <name> <dx> <dy>");
                        break;
                    }
                    if ((go = Target(args[0])) != null)
                        go.SendMessage("OnDrag", new Vector2(dx, dy));
                    break;
                case "type":
                    args = Split(rest, 2);
                    if (args.Length < 1)
                    {
                        Say("usage: type <name> <text>");
                        break;
                    }
                    SetInput(args[0], "value", args.Length > 1 ? args[1] : string.Empty);
                    break;
                case "select":
                case "unselect":
                    SetInput(rest, "isSelected", command == "select");
                    break;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(rest, out key))
                    {
                        Say("unknown key: " + rest);
                        break;
                    }
                    lock (Input.pending)
                        Input.pending.Add(key);
                    break;
                case "message":
                    args = Split(rest, 3);
                    if (args.Length < 2)
                    {
                        Say("usage: message <object> <method> [arg]");
                        break;
                    }
                    go = GameObject.Find(args[0]);
                    if (go == null)
                        Say("no active object named " + args[0]);
                    else if (args.Length > 2)
                        go.SendMessage(args[1], args[2]);
                    else
                        go.SendMessage(args[1]);
                    break;
                case "wait":
                    float seconds;
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        Say("usage: wait <seconds>");
                        break;
                    }
                    s_WaitUntil = Time.realtimeSinceStartup + seconds;
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "world":
                    PrintWorld();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Say("unknown command: " + command);
                    break;
            }
        }

        // The first active object whose name, or path ending, matches.
        private static GameObject Target(string name)
        {
            GameObject go = name.Length == 0 ? null : SceneGraph.Find(name);
            if (go == null)
                Say("no active object named " + name);
            return go;
        }

        // UICamera.hoveredObject lives in NGUI, which the engine cannot reference: set it by reflection.
        private static void SetHovered(GameObject go)
        {
            Type camera = AssetFiles.FindComponentType("UICamera");
            if (camera == null)
                return;
            PropertyInfo p = camera.GetProperty("hoveredObject", BindingFlags.Public | BindingFlags.Static);
            if (p != null)
            {
                p.SetValue(null, go);
                return;
            }
            FieldInfo f = camera.GetField("hoveredObject", BindingFlags.Public | BindingFlags.Static);
            if (f != null)
                f.SetValue(null, go);
        }

        private static Component FindByTypeName(GameObject go, string typeName)
        {
            foreach (Component c in go.m_Components)
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    if (t.Name == typeName && !c.m_Destroyed)
                        return c;
                }
            }
            return null;
        }

        private static object GetMember(Component c, string member)
        {
            PropertyInfo p = c.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
            if (p != null)
                return p.GetValue(c);
            FieldInfo f = c.GetType().GetField(member, BindingFlags.Public | BindingFlags.Instance);
            return f != null ? f.GetValue(c) : null;
        }

        private static void SetInput(string name, string member, object value)
        {
            GameObject go = Target(name);
            if (go == null)
                return;
            Component input = FindByTypeName(go, "UIInput");
            if (input == null)
            {
                Say(name + " has no UIInput");
                return;
            }
            PropertyInfo p = input.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
            if (p != null)
                p.SetValue(input, value);
            else
                input.GetType().GetField(member, BindingFlags.Public | BindingFlags.Instance).SetValue(input, value);
        }

        private static bool IsUIRoot(GameObject go)
        {
            return string.Equals(go.name, "uiroot", StringComparison.OrdinalIgnoreCase);
        }

        private static string OneLine(object text)
        {
            return (text + string.Empty).Replace("\r", "").Replace("\n", "\\n");
        }

        // `screen`: each active object under the UI roots, indented by depth, with what it shows.
        private static void PrintScreen()
        {
            Debug.Print("[screen]");
            foreach (GameObject go in SceneGraph.All(true))
            {
                if (!IsUIRoot(go))
                    continue;
                foreach (Transform child in go.transform.m_Children.ToArray())
                    PrintScreenTree(child.m_GameObject, 0);
            }
            Debug.Print("[screen] end");
        }

        private static void PrintScreenTree(GameObject go, int depth)
        {
            if (go.m_Destroyed || !go.m_Active)
                return;
            StringBuilder sb = new StringBuilder();
            sb.Append(' ', depth * 2).Append(go.name);
            Component c;
            if ((c = FindByTypeName(go, "UILabel")) != null)
                sb.Append(" [label] ").Append(OneLine(GetMember(c, "text")));
            if ((c = FindByTypeName(go, "UISprite")) != null)
                sb.Append(" [sprite] ").Append(OneLine(GetMember(c, "spriteName")));
            if ((c = FindByTypeName(go, "UIInput")) != null)
                sb.Append(" [input] ").Append(OneLine(GetMember(c, "value")));
            // A widget drawn see-through or resized shows it.
            if ((c = FindByTypeName(go, "UIWidget")) != null)
            {
                float alpha = (float)GetMember(c, "alpha");
                if (alpha != 1f)
                    sb.Append(" [alpha] ").Append(alpha.ToString("F2", CultureInfo.InvariantCulture));
                if (!go.transform.localScale.Equals(Vector3.one))
                    sb.Append(" [scale] ").Append(Format(go.transform.localScale));
            }
            Debug.Print(sb.ToString());
            foreach (Transform child in go.transform.m_Children.ToArray())
                PrintScreenTree(child.m_GameObject, depth + 1);
        }

        private static string Format(Vector3 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", v.x, v.y, v.z);
        }

        // `world`: each active object outside the UI roots, indented by depth, with world position and scale.
        private static void PrintWorld()
        {
            Debug.Print("[world]");
            foreach (GameObject root in SceneGraph.roots.ToArray())
                PrintWorldTree(root, 0);
            Debug.Print("[world] end");
        }

        private static void PrintWorldTree(GameObject go, int depth)
        {
            if (go.m_Destroyed || !go.m_Active || IsUIRoot(go))
                return;
            StringBuilder sb = new StringBuilder();
            sb.Append(' ', depth * 2).Append(go.name)
                .Append(" pos ").Append(Format(go.transform.position))
                .Append(" scale ").Append(Format(go.transform.localScale));
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite != null)
                sb.Append(" [sprite] ").Append(sr.sprite.name);
            TextMesh tm = go.GetComponent<TextMesh>();
            if (tm != null)
                sb.Append(" [text] ").Append(OneLine(tm.text));
            Debug.Print(sb.ToString());
            foreach (Transform child in go.transform.m_Children.ToArray())
                PrintWorldTree(child.m_GameObject, depth + 1);
        }
    }

    // Instantiate: a deep copy of the object tree and its components. Fields holding objects or components
    // of the copied tree point at the copies; the copies are awoken.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (Object.IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component)
                source = ((Component)original).gameObject;
            if (source == null)
                return original.ShallowCopy();

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            }
            copy.m_Template = false;
            if (parent != null)
                copy.transform.SetParent(parent, false);
            else
                SceneGraph.roots.Add(copy);
            copy.name = source.name + "(Clone)";
            SceneGraph.AwakeTree(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.layer = source.layer;
            copy.m_Active = source.m_Active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = copy;
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CopyTree(child.m_GameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy.transform);
                childCopy.m_Template = false;
            }
            return copy;
        }

        private static bool IsStandIn(Type t)
        {
            string assembly = t.Assembly.GetName().Name;
            return assembly == "UnityEngine" || assembly == "NGUI";
        }

        // What Unity would serialize: every field of the stand-in components; the public fields of the
        // game's own components whose types Unity serializes.
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool standIn = IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    // Private fields marked SerializeField are skipped here, though Unity
                    // serializes them, so in the copy they keep what the constructor gave them.
                    if (!standIn && (!f.IsPublic || !Serializable(f.FieldType)))
                        continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            // Multidimensional and jagged arrays, and lists of lists, pass this check, whereas
            // Unity serializes none of them.
            if (t.IsArray)
                return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            // A game's own class or struct marked Serializable fails this check, so its fields are
            // not copied, although Unity serializes such types.
            return t.IsValueType && IsStandIn(t);
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            object mapped;
            if (map.TryGetValue(value, out mapped))
                return mapped;
            if (value is Material)
                return ((Material)value).ShallowCopy();
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            Type t = value.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, map));
                return list;
            }
            return value;
        }
    }
}
