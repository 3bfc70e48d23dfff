// Stand-in for Unity's coroutine scheduler (UnityEngine, engine side): runs MonoBehaviour coroutines
// to each yield and resumes them in the frame phase their yield instruction asks for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Wait { None, NextFrame, Seconds, Custom, Async, EndOfFrame, Child }
        internal enum Phase { AfterUpdate, EndOfFrame }

        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            (owner.m_Coroutines ??= new List<Coroutine>()).Add(co);
            s_All.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.m_Done) return;
                bool more;
                try { more = co.m_Routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (co.m_Done) return;
                if (!more) { Finish(co); return; }
                var y = co.m_Routine.Current;
                co.m_YieldFrame = Time.frameCount;
                co.m_WaitOn = y;
                switch (y)
                {
                    case null: co.m_Wait = Wait.NextFrame; return;
                    case WaitForSeconds ws: co.m_Wait = Wait.Seconds; co.m_ResumeAt = Time.time + ws.m_Seconds; return;
                    case WaitForEndOfFrame _: co.m_Wait = Wait.EndOfFrame; return;
                    case Coroutine child:
                        if (child.m_Done) continue;
                        child.m_WaitingParent = co; co.m_Wait = Wait.Child; return;
                    case CustomYieldInstruction cy:
                        // asked once now (starts its timer, as the engine does), then again each frame from the next
                        co.m_Wait = Wait.Custom;
                        try { _ = cy.keepWaiting; } catch (Exception e) { Debug.LogException(e); Kill(co); }
                        return;
                    case IEnumerator nested:
                        var c = Start(co.m_Owner, nested);
                        if (c == null || c.m_Done) continue;
                        c.m_WaitingParent = co; co.m_Wait = Wait.Child; return;
                    case AsyncOperation _: co.m_Wait = Wait.Async; return;
                    // Every other yield value resumes on the next frame after Update, even an
                    // instruction such as WaitForFixedUpdate that Unity resumes after the physics
                    // step.
                    default: co.m_Wait = Wait.NextFrame; return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner.m_Coroutines?.Remove(co);
            var p = co.m_WaitingParent;
            co.m_WaitingParent = null;
            if (p != null && !p.m_Done && p.m_Wait == Wait.Child) { p.m_Wait = Wait.None; Step(p); }
        }

        static void Kill(Coroutine co)
        {
            co.m_Done = true;
            co.m_WaitingParent = null;
            co.m_Owner.m_Coroutines?.Remove(co);
        }

        internal static void Resume(Phase phase)
        {
            int n = s_All.Count, frame = Time.frameCount;
            for (int i = 0; i < n; i++)
            {
                var co = s_All[i];
                if (co.m_Done) continue;
                bool ready;
                switch (co.m_Wait)
                {
                    case Wait.NextFrame: ready = phase == Phase.AfterUpdate && co.m_YieldFrame < frame; break;
                    case Wait.Seconds: ready = phase == Phase.AfterUpdate && co.m_YieldFrame < frame && Time.time >= co.m_ResumeAt; break;
                    case Wait.Custom:
                        ready = false;
                        if (phase == Phase.AfterUpdate && co.m_YieldFrame < frame)
                        {
                            try { ready = !((CustomYieldInstruction)co.m_WaitOn).keepWaiting; }
                            catch (Exception e) { Debug.LogException(e); Kill(co); }
                        }
                        break;
                    case Wait.Async: ready = phase == Phase.AfterUpdate && ((AsyncOperation)co.m_WaitOn).isDone; break;
                    case Wait.EndOfFrame: ready = phase == Phase.EndOfFrame; break;
                    default: ready = false; break;
                }
                if (!ready || co.m_Done) continue;
                co.m_Wait = Wait.None;
                co.m_WaitOn = null;
                Step(co);
            }
            s_All.RemoveAll(c => c.m_Done);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.m_Owner == owner) Kill(co);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            if (owner.m_Coroutines == null || owner.m_Coroutines.Count == 0) return;
            foreach (var co in owner.m_Coroutines.ToArray()) Kill(co);
        }

        internal static void Reset() { foreach (var co in s_All) co.m_Done = true; s_All.Clear(); }
    }
}
