// Stand-in for Unity: coroutines (Coroutine, WaitForSeconds; an IEnumerator stepped once a frame, nested
// enumerators run in place) and WWW (a real HTTP GET on a background thread).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        private readonly MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private float m_ResumeTime;
        private WWW m_WaitWww;
        private Coroutine m_WaitCoroutine;
        internal bool m_Done;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        // Runs the routine up to its first yield at once, as Unity does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            if (routine == null)
            {
                co.m_Done = true;
                return co;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.m_Done = true;
                return co;
            }
            s_Running.Add(co);
            co.Step();
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running)
            {
                if (co.m_Owner == (object)owner)
                    co.m_Done = true;
            }
        }

        // One step of every running coroutine (once a frame).
        internal static void StepAll()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (!co.m_Done)
                    co.Step();
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        private void Step()
        {
            if (Object.IsNull(m_Owner))
            {
                m_Done = true;
                return;
            }
            if (Time.time < m_ResumeTime)
                return;
            if (m_WaitWww != null && !m_WaitWww.isDone)
                return;
            if (m_WaitCoroutine != null && !m_WaitCoroutine.m_Done)
                return;
            m_WaitWww = null;
            m_WaitCoroutine = null;
            m_ResumeTime = 0f;
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogCaught(e);
                    m_Done = true;
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    m_Stack.Push((IEnumerator)current);
                    continue;
                }
                if (current is WaitForSeconds)
                    m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
                else if (current is WWW)
                    m_WaitWww = (WWW)current;
                else if (current is Coroutine)
                    m_WaitCoroutine = (Coroutine)current;
                return;
            }
            m_Done = true;
        }
    }

    public class WWW
    {
        private static readonly HttpClient s_Client = new HttpClient();

        private volatile bool m_IsDone;
        private string m_Text = string.Empty;
        private string m_Error;

        public WWW(string url)
        {
            Thread thread = new Thread(() => Fetch(url));
            thread.IsBackground = true;
            thread.Start();
        }

        private void Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = s_Client.GetAsync(url).GetAwaiter().GetResult())
                {
                    m_Text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            m_IsDone = true;
        }

        /// <summary>
        /// isDone is internal here, while Unity's WWW exposes it as a public property, so game code
        /// can wait on a download only by yielding the WWW itself.
        /// </summary>
        internal bool isDone
        {
            get { return m_IsDone; }
        }

        public string text
        {
            get { return m_IsDone ? m_Text : string.Empty; }
        }

        public string error
        {
            get { return m_IsDone ? m_Error : null; }
        }
    }
}
