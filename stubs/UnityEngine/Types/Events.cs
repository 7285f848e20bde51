// Stand-in for UnityEngine.Events (Unity engine API), written for this port: UnityEvent and UnityAction.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public abstract class UnityEventBase
    {
        // listeners added from code; the scene's inspector-wired calls are the host's SendMessage, or (called first,
        // left by RemoveAllListeners) the persistent calls layouts.txt gives as "field=Method"
        protected readonly List<System.Delegate> listeners = new List<System.Delegate>();
        internal readonly List<KeyValuePair<Object, MethodInfo>> persistent = new List<KeyValuePair<Object, MethodInfo>>();

        public void RemoveAllListeners() { listeners.Clear(); }
        protected void Add(System.Delegate d) { if (d != null) listeners.Add(d); }
        protected void Remove(System.Delegate d) { listeners.Remove(d); }
        // a copy, so listeners may remove themselves (or add others) while being called
        protected System.Delegate[] Snapshot() => listeners.ToArray();
        // as Unity, a persistent call to a destroyed object is skipped
        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in persistent.ToArray())
                if (call.Key != null) call.Value.Invoke(call.Key, args);
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke()
        {
            InvokePersistent();
            foreach (var d in Snapshot())
                ((UnityAction)d)();
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var d in Snapshot())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
