// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject). The native side is not here:
// a call prints "[android] <name>(<args>)" and does nothing else; what the native side would send back is
// typed at the console (`message`).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string m_ClassName;

        internal AndroidJavaObject(string className, bool unused)
        {
            m_ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            string[] parts = new string[args == null ? 0 : args.Length];
            for (int i = 0; i < parts.Length; i++)
                parts[i] = args[i] == null ? "null" : Convert.ToString(args[i], System.Globalization.CultureInfo.InvariantCulture);
            Debug.Print("[android] " + methodName + "(" + string.Join(", ", parts) + ")");
        }

        // A static field: another (stand-in) Java object when one is asked for, else the type's default.
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(m_ClassName + "." + fieldName, false);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false)
        {
        }
    }
}
