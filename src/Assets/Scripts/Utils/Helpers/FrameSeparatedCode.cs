using System;
using System.Collections;
using UnityEngine;

// Runs the actions one per frame on the host's coroutine, so that long work does not stall a frame.
// Without a host (the work runs in a thread) they run one after another at once.
public class FrameSeparatedCode
{
    private readonly Action[] actions;

    public bool IsFinished { get; private set; }

    public FrameSeparatedCode(MonoBehaviour host, params Action[] actions)
    {
        this.actions = actions ?? new Action[0];
        if (host == null)
        {
            foreach (Action a in this.actions) a?.Invoke();
            IsFinished = true;
        }
        else
        {
            host.StartCoroutine(Run());
        }
    }

    private IEnumerator Run()
    {
        for (int i = 0; i < actions.Length; i++)
        {
            actions[i]?.Invoke();
            if (i < actions.Length - 1) yield return null;
        }
        IsFinished = true;
    }
}
