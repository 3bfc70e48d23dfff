/*
 * Everything a popup needs from its source: object, selectable, parent, item data, corners and
 * texts.
 */
using UnityEngine;
using UnityEngine.UI;

public interface ICanShowPopup
{
    GameObject GameObject { get; }
    Selectable Selectable { get; }
    Transform ParentTransform { get; }
    ItemData Data { get; }
    Vector3[] WorldCorners { get; }
    string HeaderText { get; }
    string DescriptionText { get; }
}
