// Stand-in only (no Unity counterpart): the engine's player loop, driven by the start and the tests. One call of
// Frame runs one frame in Unity's order (see ../shared/DESIGN.md, "The Unity stand-in").
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static event Action AfterFixedUpdate;
        public static event Action BeforeUpdate;
        public static event Action AfterLateUpdate;
        // raised at the end of Reset so other stand-ins can clear their own state
        public static event Action AfterReset;

        // set by Application.Quit: the start stops running frames
        public static bool QuitRequested { get; internal set; }

        static readonly List<AsyncOperation> s_CompleteNextFrame = new List<AsyncOperation>();
        internal static void CompleteNextFrame(AsyncOperation op) => s_CompleteNextFrame.Add(op);

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            SceneManager.ProcessPending();
            if (s_CompleteNextFrame.Count > 0)
            {
                var ops = s_CompleteNextFrame.ToArray();
                s_CompleteNextFrame.Clear();
                foreach (var op in ops) op.Complete();
            }
            Lifecycle.RunStarts();
            for (int n = Time.FixedStepsDue(); n > 0; n--)
            {
                Time.BeginFixedStep();
                try
                {
                    Lifecycle.RunFixedUpdate();
                    Raise(AfterFixedUpdate);
                }
                finally { Time.EndFixedStep(); }
            }
            Raise(BeforeUpdate);
            Lifecycle.RunStarts();
            Lifecycle.RunUpdate();
            Coroutines.Resume(Coroutines.Phase.AfterUpdate);
            Lifecycle.RunLateUpdate();
            Raise(AfterLateUpdate);
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            Lifecycle.FlushDestroyQueue();
        }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList()) Messages.Run(h);
        }

        public static void Reset()
        {
            SceneManager.Reset();
            SceneRegistry.Reset();
            Coroutines.Reset();
            Lifecycle.Reset();
            Time.Reset();
            s_CompleteNextFrame.Clear();
            QuitRequested = false;
            Resources.Reset();
            PlayerPrefs.Reset();
            Raise(AfterReset);
        }
    }
}
