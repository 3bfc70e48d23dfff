// Stand-in for Unity's MonoBehaviour (UnityEngine): coroutines and print. The messages (Awake, Start, Update...)
// are found by name and called by the frame loop (Lifecycle / EngineLoop).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal System.Collections.Generic.List<Coroutine> m_Coroutines;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine routine is null"); return null; }
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public static void print(object message) => Debug.Log(message);
    }
}
