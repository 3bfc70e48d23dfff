// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T..>, UnityAction<..>): runtime listeners held in
// order and called by Invoke. As in Unity, runtime listeners are not copied by Instantiate (a delegate field is not
// copied) and there are no persistent (inspector) listeners outside the editor.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        // the listeners in the order added (a delegate is immutable, so an Invoke in progress is not disturbed)
        [NonSerialized] protected Delegate m_Calls;

        protected void AddCall(Delegate call) => m_Calls = Delegate.Combine(m_Calls, call);
        protected void RemoveCall(Delegate call) => m_Calls = Delegate.RemoveAll(m_Calls, call);
        public void RemoveAllListeners() => m_Calls = null;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => ((UnityAction)m_Calls)?.Invoke();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => ((UnityAction<T0>)m_Calls)?.Invoke(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) => ((UnityAction<T0, T1>)m_Calls)?.Invoke(arg0, arg1);
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => ((UnityAction<T0, T1, T2>)m_Calls)?.Invoke(arg0, arg1, arg2);
    }
}
