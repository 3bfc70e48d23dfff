// Stand-in for Unity's ScriptableObject (UnityEngine): data assets; CreateInstance calls Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            FieldRules.FillNulls(so);
            so.Enliven();
            return so;
        }
        internal void Enliven()
        {
            var ms = MessageSet.Get(GetType());
            Messages.Call(this, ms.Awake);
            Messages.Call(this, ms.OnEnable);
        }
    }
}
