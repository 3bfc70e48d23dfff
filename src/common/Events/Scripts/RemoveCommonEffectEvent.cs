using UnityEngine;

namespace GamePlayEvents
{
    /// <summary>
    /// Removes a common effect of a kind (burning, poison, bleeding...) from the unit that runs the event (a used
    /// item's owner), else from the player.
    /// </summary>
    [CreateAssetMenu(fileName = "RemoveCommonEffectEvent", menuName = "GamePlayEvents/Remove Common Effect Event")]
    public class RemoveCommonEffectEvent : GamePlayEvent
    {
        [Tooltip("Вид снимаемого эффекта")]
        [SerializeField] private EffectVisualType effectType;
        [Tooltip("Снять все эффекты этого вида, а не один")]
        public bool removeAll;

        public EffectVisualType Type => effectType;

        protected override bool Execute(object sender)
        {
            EffectsManager effects = RemoveGlobalEffectEvent.GetEffectsManager(sender);
            if (effects == null)
            {
                return false;
            }

            effects.RemoveCommonEffect(effectType, removeAll);
            return true;
        }
    }
}
