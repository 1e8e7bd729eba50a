// Stand-in for the Unity engine: MonoBehaviour and coroutines (Coroutine, WaitForSeconds, WaitForEndOfFrame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Run(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // When no parameterless method has this name, GetMethod gives null and the Invoke call
            // throws here; Unity instead logs an error saying the coroutine couldn't be started.
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return Run((IEnumerator)m.Invoke(this, null), methodName);
        }

        private Coroutine Run(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!", this);
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.done = true;
            }
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, null);
        }
    }

    /// <summary>A running routine: a stack of nested IEnumerators and what the top one waits for.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitOn;
        private int yieldFrame;
        private float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        private Coroutine waiter;

        internal bool AtEndOfFrame => waitOn is WaitForEndOfFrame;

        /// <summary>
        /// True when the wait is over: end of frame reached, or a later frame with the scaled time reached (a
        /// coroutine waited for resumes its waiter when it ends).
        /// </summary>
        internal bool Ready => !done && !(waitOn is Coroutine) && (AtEndOfFrame ? Time.frameCount >= yieldFrame : Time.frameCount > yieldFrame && Time.elapsed >= resumeAt);

        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                waitOn = top.Current;
                if (waitOn is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (waitOn is Coroutine awaited)
                {
                    if (awaited.done)
                    {
                        continue;
                    }
                    awaited.waiter = this;
                }
                yieldFrame = Time.frameCount;
                resumeAt = waitOn is WaitForSeconds w ? Time.elapsed + w.seconds : 0f;
                return;
            }
            Finish();
        }

        internal void Finish()
        {
            done = true;
            Coroutine next = waiter;
            waiter = null;
            if (next != null && !next.done && !next.owner.destroyed && next.owner.go.activeInHierarchy)
            {
                next.Step();
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
