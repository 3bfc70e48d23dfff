using UnityEngine;

namespace GamePlayEvents
{
    /// <summary>
    /// Removes a global effect (a trauma, a curse) from the unit that runs the event (a used item's owner), else from
    /// the player.
    /// </summary>
    [CreateAssetMenu(fileName = "RemoveGlobalEffectEvent", menuName = "GamePlayEvents/Remove Global Effect Event")]
    public class RemoveGlobalEffectEvent : GamePlayEvent
    {
        [Tooltip("Снимаемый глобальный эффект")]
        [SerializeField] private GlobalEffectName effectName;

        public GlobalEffectName Name => effectName;

        protected override bool Execute(object sender)
        {
            EffectsManager effects = GetEffectsManager(sender);
            if (effects == null)
            {
                return false;
            }

            effects.RemoveGlobalEffect(effectName);
            return true;
        }

        internal static EffectsManager GetEffectsManager(object sender)
        {
            if (sender is EffectsManager effects)
            {
                return effects;
            }

            Unit unit = sender as Unit;
            if (unit == null)
            {
                unit = PlayerManager.instancePlayer;
            }

            return unit != null ? unit.GetEffectManager() : null;
        }
    }
}
