using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Хранит текущие глобальные эффекты игрока.
/// </summary>
[Serializable]
public class PlayerGlobalState
{
	/// <summary>
	/// Has no initializer, so an instance built in code holds null here.
	/// </summary>
	public List<GlobalEffectsContainer> currentGlobalEffects;
}
