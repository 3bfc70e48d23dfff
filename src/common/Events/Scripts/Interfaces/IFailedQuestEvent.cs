/*
 * Hook for reacting when a quest event fails.
 */
using UnityEngine;

namespace GamePlayEvents
{
    public interface IFailedQuestEvent
    {
        void OnFailedQuestEvent();
    }
}
