/*
 * Wraps an IEnumerator. The static Start builds a wrapper and calls its private Start, and Update
 * advances the routine one step per call, calling Stop once MoveNext returns false.
 */
using System.Collections;
using UnityEngine;

public class EditorCoroutine
{
    public static EditorCoroutine Start(IEnumerator _routine)
    {
        EditorCoroutine coroutine = new EditorCoroutine(_routine);
        coroutine.Start();
        return coroutine;
    }

    private readonly IEnumerator routine;

    private EditorCoroutine(IEnumerator _routine)
    {
        routine = _routine;
    }

    private void Start()
    {
    }

    public void Stop()
    {
    }

    private void Update()
    {
        // Если MoveNext вернул false, то работа корутины закончена
        if (!routine.MoveNext())
        {
            Stop();
        }
    }
}
