/*
 * Base for a unit's state-machine states: subclasses override the Start, Update and Finish hooks,
 * and each state hands control to a linked state through the changerState owner, which subclasses
 * must set.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitState
{

    /// <summary>
    /// Checked in insertion order, so the first linked state whose isCanTransition is true wins.
    /// </summary>
    private List<UnitState> links = new List<UnitState>();

    protected IChangeState changerState;
    protected bool isDebug;

    public void AddLinks(params UnitState[] states) => links.AddRange(states);

    public virtual void Start() { }
    public virtual void Update() { }
    public virtual void Finish() { }

    public virtual void SetAnimEvent(string eventName) { }

    public virtual bool isCanTransition { get { return false; } }
    public virtual void OnDeathEnd() { }

    protected void CheckChangeState()
    {
        foreach (var l in links) if (l.isCanTransition) { changerState.ChangeState(l); return; }
    }

    protected bool canJumpLinks
    {
        get
        {
            foreach (var l in links) if (l.isCanTransition) { return true; }
            return false;
        }
    }

    protected void print(string text) { if (isDebug) Debug.Log(text); }
}
