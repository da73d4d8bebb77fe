// Stand-in for the Unity engine's MonoBehaviour, YieldInstruction, WaitForSeconds and Coroutine:
// coroutines started by enumerator or by name, Invoke and InvokeRepeating by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal readonly IEnumerator routine;
        internal float resumeAt;
        internal Coroutine waitingFor;
        internal bool finished;
        internal int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            routines.Push(routine);
        }
    }

    internal sealed class InvokeCall
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal float dueTime;
        internal float repeatRate;
        internal bool cancelled;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName, object value = null) {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null) {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }

        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }

        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() { Engine.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
    }
}
