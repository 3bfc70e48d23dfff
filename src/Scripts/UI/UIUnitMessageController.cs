/*
 * Listens for unit text events from Start until destruction and shows each one with a pooled
 * UIUnitMessage, anchored to the given transform for timeShowMessage seconds. The pool reuses
 * messages that have deactivated themselves and instantiates new inactive ones under this
 * transform when all are busy.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIUnitMessageController : MonoBehaviour
{
    public UIUnitMessage messagePrefab;
    public float timeShowMessage;

    List<UIUnitMessage> messagesPool;

    
    void Start()
    {
        GameUIMessages.OnDisplayUnitText += DisplayText;
    }

    void OnDestroy()
    {
        GameUIMessages.OnDisplayUnitText -= DisplayText;
    }

    void DisplayText(string text, Color color, Transform anchor)
    {
        var message = getBubble;
        // The message must be active before SetText, because Unity cannot start a coroutine on an
        // inactive object.
        message.gameObject.SetActive(true);
        message.SetText(text, timeShowMessage, anchor, color);
    }

    UIUnitMessage getBubble
    {
        get
        {
            if (messagesPool == null)
            {
                messagesPool = new List<UIUnitMessage>();
            }

            foreach (UIUnitMessage item in messagesPool)
            {
                if (!item.gameObject.activeSelf)
                {
                    return item;
                }
            }

            GameObject newObject = Instantiate(messagePrefab.gameObject, transform);
            UIUnitMessage newMessage = newObject.GetComponent<UIUnitMessage>();
            messagesPool.Add(newMessage);
            newObject.SetActive(false);
            return newMessage;
        }
    }
}
