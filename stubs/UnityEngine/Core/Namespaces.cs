// Stand-in for Unity's UnityEngine.Serialization namespace: src only imports it (`using`), so it holds just its
// main type. (UnityEngine.Profiling and UnityEngine.Accessibility: see stubs/UnityEngine/Rendering/Namespaces.cs.)
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}
