// Stand-in for spine-unity's inspector attributes (Spine.Unity): they only mark fields that name animations or skins.
using System;
using UnityEngine;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : PropertyAttribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : PropertyAttribute { }
}
