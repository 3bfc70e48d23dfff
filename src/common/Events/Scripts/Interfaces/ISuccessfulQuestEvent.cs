/*
 * Hook for reacting when a quest event succeeds.
 */
namespace GamePlayEvents
{
    public interface ISuccessfulQuestEvent
    {
        void OnSuccessfulQuestEvent();
    }
}
