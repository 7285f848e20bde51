// Stand-in for UnityEngine.MonoBehaviour (Unity engine API), written for this port: lifecycle state (the messages
// themselves are sent by the frame loop in Engine), coroutines and Invoke.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started, enabledState;  // enabledState: OnEnable sent and no OnDisable since

        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            return Begin(routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value != null ? 1 : 0) ?? Engine.FindMethod(GetType(), methodName, -1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var ps = m.GetParameters();
            var routine = Engine.Invoke(m, this, ps.Length == 0 ? new object[0] : new[] { Engine.ConvertArg(value, ps[0].ParameterType) }) as IEnumerator;
            return routine == null ? null : Begin(routine, methodName);
        }

        Coroutine Begin(IEnumerator routine, string method)
        {
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, method);
        }

        public void StopCoroutine(IEnumerator routine) { if (routine != null) Engine.StopCoroutines(this, null, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutines(this, null, routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName, null); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, null, null); }

        // ---- Invoke (scaled time) ----
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Time.timeD + time });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // Any repeatRate is stored here, zero or negative included, whereas Unity rejects a
            // repeat rate that is not above a small positive limit and throws instead.
            Engine.invokes.Add(new Engine.InvokeEntry { owner = this, method = methodName, due = Time.timeD + time, rate = repeatRate, repeat = true });
        }

        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
        public bool IsInvoking() { return Engine.invokes.Any(i => i.owner == this); }
        public bool IsInvoking(string methodName) { return Engine.invokes.Any(i => i.owner == this && i.method == methodName); }
    }
}
