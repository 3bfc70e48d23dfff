/*
 * Represents an item stack in a slot: a shared ItemData, an amount and per-instance state such as
 * armor and oxygen. Description builds tooltip text from the data's description plus the state
 * lines and a radiation-resist line.
 */
using Localization;

namespace InventorySystem
{
    public class SlotItem
    {
        public ItemData data;

        public int StackLimit
        {
            get
            {
                return data.limitItemsInPack;
            }
        }

        /// <summary>
        /// Starts at 1; the data constructor can set another value.
        /// </summary>
        public int amount = 1;

        public ItemInventoryStateData state = new ItemInventoryStateData();


        /// <summary>
        /// Leaves data null; IsStackFull treats that case as not full.
        /// </summary>
        public SlotItem()
        { 
        }

        public SlotItem(ItemData data, int amount = 1)
        {
            this.data = data;
            this.amount = amount;
            // Rebuilds the state from the data, replacing the default instance created by the
            // field initializer.
            state = new ItemInventoryStateData(data);

        }

        /// <summary>
        /// The clone shares the same ItemData reference but gets its own state through GetCopy.
        /// </summary>
        public SlotItem GetClone()
        {
            return new SlotItem() { data = this.data, amount = this.amount, state = this.state.GetCopy() };
        }

        /// <summary>
        /// Example: with limitItemsInPack 10, an amount of 10 gives true and an amount of 9 gives
        /// false.
        /// </summary>
        public bool IsStackFull
        {
            get
            {
                if (data == null)
                {
                    return false;
                }
                return amount >= StackLimit;
            }
        }

        public string Name
        {
            get
            {
                return LocalizationManager.GetText(data.nameId);
            }
        }

        public string Description
        {
            get
            {
                string description = data.Description;
                if (state.armorLimit > 0)
                {
                    string armorStr = LocalizationManager.GetText(653);
                    // Values use one decimal place, so a residual of 3.5 and a limit of 10 show as
                    // "3.5/10.0".
                    description += "\n" + armorStr + ": " + state.armorResidual.ToString("F1") + "/" + state.armorLimit.ToString("F1") ;
                }

                if (state.oxygenLimit > 0)
                {
                    string oxygenStr = LocalizationManager.GetText(672);
                    description += "\n" + oxygenStr + ": " + state.oxygenResidual.ToString("F1") + "/" + state.oxygenLimit.ToString("F1");
                }

                // Only IEquippable data is scanned. Just the first GetEffectsCount entries of
                // GetAllEffects are read, and each passive RadiationResist effect adds its own
                // line.
                IEquippable equippable = data as IEquippable;
                if (equippable != null)
                {
                    EffectContainer[] effectContainers = equippable.GetAllEffects();
                    int effectsCount = equippable.GetEffectsCount();
                    for (int i = 0; i < effectsCount; i++)
                    {
                        EffectContainer effectContainer = effectContainers[i];
                        if (effectContainer.activationType == EffectActivationType.Passive)
                        {
                            PassiveModifyStat passiveModifyStat = effectContainer.passiveEffectFactory.GetEffect() as PassiveModifyStat;

                            if (passiveModifyStat != null && passiveModifyStat.stat == UnitStat.RadiationResist)
                            {
                                string resistToRadiation = LocalizationManager.GetText(675);
                                description += "\n" + resistToRadiation;
                            }
                        }
                    }
                }

                return description;
            }

        }

    }
}
