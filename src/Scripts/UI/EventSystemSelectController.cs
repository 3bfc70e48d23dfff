/*
 * Checks the EventSystem's selected object every frame and raises the static OnChangedSelect event
 * whenever it differs from the cached currentObject, including when the selection becomes null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventSystem))]
public class EventSystemSelectController : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so the event can be raised without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public static event Action<GameObject> OnChangedSelect = a => { };

    public static GameObject currentObject { get; private set; }

    void Update()
    {
        if (currentObject != EventSystem.current.currentSelectedGameObject)
        {
            currentObject = EventSystem.current.currentSelectedGameObject;
            OnChangedSelect(currentObject);
        }
    }
}
