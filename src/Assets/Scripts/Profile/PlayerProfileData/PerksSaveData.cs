using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Сохранение перков игрока
/// </summary>
[Serializable]
public class PerksSaveData
{
    /// <summary>
    /// Список разблокированных перков
    /// </summary>
    public IReadOnlyList<PerkSaveData> unlockedPerks => _unlockedPerks;
    
    /// <summary>
    /// Serialized backing list. The public view is read-only, so changes go through the methods
    /// below, which raise the events.
    /// </summary>
    [SerializeField]
    private List<PerkSaveData> _unlockedPerks;

    public PerksSaveData()
    {
        _unlockedPerks = new List<PerkSaveData>();
    }

    /// <summary>
    /// Событие на изменение уровня перка
    /// </summary>
    public event Action<UnitStat, float> OnPerkLevelChanged;
    /// <summary>
    /// Событие на добавление перка
    /// </summary>
    public event Action<UnitStat, float> OnPerkAdded;
    /// <summary>
    /// Событие на удаление перка
    /// </summary>
    public event Action<UnitStat> OnPerkRemoved;
    
    /// <summary>
    /// Установить уровень перка
    /// </summary>
    /// <param name="stat">Стат, который прокачивает перк</param>
    /// <param name="levelValue">Уровень прокачки</param>
    public void SetPerkLevel(UnitStat stat, int levelValue)
    {
        var perk = FindPerkByStat(stat);
	    // A negative level is stored as 0.
	    int cleanedValue = levelValue >= 0 ? levelValue : 0;
	    
        // An existing perk raises OnPerkLevelChanged; a new one raises OnPerkAdded instead.
        if (perk != null)
        {
            perk.level = cleanedValue;
			OnPerkLevelChanged?.Invoke(stat, perk.level);
        }
        else
        {
            _unlockedPerks.Add(new PerkSaveData(stat, cleanedValue));
            OnPerkAdded?.Invoke(stat, cleanedValue);
        }
    }
    
    /// <summary>
    /// Увеличить уровень перка на указаное значение
    /// </summary>
    /// <param name="stat">Стат, к которому пренадлежит перк</param>
    /// <param name="levelValue">Значение на которое увеличить</param>
    public void IncreasePerkLevelBy(UnitStat stat, int levelValue)
    {
        var perk = FindPerkByStat(stat);
	    
	    if (perk != null)
	    {
		    // Clamped after adding, so -3 on level 2 gives 0, not -1.
		    perk.level += levelValue;
		    
		    if (perk.level < 0)
			    perk.level = 0;
		    
		    OnPerkLevelChanged?.Invoke(stat, perk.level);
	    }
	    else
	    {
		    // A missing perk is added with the increase as its level, or with 0 for a decrease.
		    if (levelValue < 0) 
			    levelValue = 0;
		    
			_unlockedPerks.Add(new PerkSaveData(stat, levelValue));
			OnPerkAdded?.Invoke(stat, levelValue);
	    }
    }

    /// <summary>
    /// Удалить перк
    /// </summary>
    /// <param name="stat">По какому стату нужно удалить перк</param>
    public void RemovePerk(UnitStat stat)
    {
        var perk = FindPerkByStat(stat);

        if (perk != null)
        {
			_unlockedPerks.Remove(perk);
			OnPerkRemoved?.Invoke(stat);
        }
    }
    
    /// <summary>
    /// Попробовать вернуть уровень прокачки перка
    /// </summary>
    /// <param name="stat">Стат, к которому пренадлежит перк</param>
    /// <param name="level">Возвращаемый уровень</param>
    /// <returns>Вернуло ли данные по перку</returns>
    public bool TryGetPerkLevel(UnitStat stat, out int level)
    {
        var perk = FindPerkByStat(stat);

        // Level is 0 whenever false is returned.
        level = 0;
        
        if (perk == null) 
            return false;
        
        level = perk.level;
        return true;
    }

	/// <summary>
	/// Попробовать вернуть значение множителя, который накладывает перк
	/// </summary>
	/// <param name="stat">Стат, к которому принадлежит перк</param>
	/// <param name="multiplier">Возвращаемое значение мтожителя</param>
	/// <returns>Вернуло ли данные по перку</returns>
	public bool TryGetPerkMultiplier(UnitStat stat, out float multiplier)
	{
		// Stays 1 when the perk is missing or the database has no percentage for the stat.
		multiplier = 1;
		
		var perk = FindPerkByStat(stat);
		
		if (perk == null)
			return false;

		if (!PerksDatabase.TryGetPerkStatMultiplayer(stat, out var percentMultiplayer))
			return false;

		// Each level adds the database percentage on top of the base of 1.
		multiplier = 1f + (perk.level * percentMultiplayer / 100);
		
		return true;
	}
	
    /// <summary>
    /// Функция поиска перка по стату
    /// </summary>
    /// <param name="stat">Стат, по которому ищем перк</param>
    /// <returns>Данные по перку</returns>
    private PerkSaveData FindPerkByStat(UnitStat stat)
    {
        // Returns the first perk for the stat. The methods here only add a perk when none exists
        // for that stat.
        foreach (var perk in _unlockedPerks)
        {
            if (perk.stat == stat) 
                return perk;
        }
        
        return null;
    }
    
    /// <summary>
    /// Данные по перку
    /// </summary>
    [Serializable]
    public class PerkSaveData
    {
        /// <summary>
        /// Стат, на который влияет перк
        /// </summary>
        public UnitStat stat;
        
        /// <summary>
        /// Текущий уровень улучшения
        /// </summary>
        public int level;

        public PerkSaveData(UnitStat stat, int level)
        {
            this.stat = stat;
            this.level = level;
        }
    }
}
