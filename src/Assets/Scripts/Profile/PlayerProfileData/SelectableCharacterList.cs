/*
 * Fixed list of playable characters paired with the localization ids of their names. It can be
 * enumerated, indexed by position or searched by CharacterType. Name lookups go through
 * LocalizationManager.GetText.
 */
using System.Collections;
using System.Collections.Generic;
using Localization;
using UnityEngine;

public class SelectableCharacterList: IEnumerable<SelectableCharacterList.CharacterDescr>
{
	/// <summary>
	/// The array order defines the indices that the indexer and GetIndex use. MummyPrologue is not
	/// listed, so it has no index or name here.
	/// </summary>
	public readonly CharacterDescr[] characters =
	{
		new CharacterDescr(CharacterType.Detective, 10001),
		new CharacterDescr(CharacterType.Professor, 10002),
		new CharacterDescr(CharacterType.Witch, 10003),
		new CharacterDescr(CharacterType.Veteran, 10004),
		new CharacterDescr(CharacterType.Medium, 10005),
		new CharacterDescr(CharacterType.Alienist, 10006)
	};

	public List<string> GetAsLocalizedNameList()
	{
		// Names come out in array order, so position i matches this[i].
		var res = new List<string>(Count);
		foreach(var character in characters)
		{
			res.Add(LocalizationManager.GetText(character.nameLocId));
		}
		return res;
	}

	public string GetLocalizedName(CharacterType characterType)
	{
		foreach(var character in characters)
		{
			if(character.type == characterType)
			{
				return LocalizationManager.GetText(character.nameLocId);
			}
		}

		// Returned for any type not in the list, MummyPrologue included.
		return null;
	}

	public int Count => characters.Length;

	/// <summary>
	/// Indices run from 0 to Count - 1; anything outside that throws as array access does.
	/// </summary>
	public CharacterDescr this[int index] => characters[index];

	public int GetIndex(CharacterType characterType)
	{
		for(int i = 0; i < characters.Length; i++)
		{
			if(characters[i].type == characterType) return i;
		}
		// -1 marks a type absent from the list.
		return -1;
	}

	public IEnumerator<CharacterDescr> GetEnumerator()
	{
		foreach(var character in characters)
		{
			yield return character;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public struct CharacterDescr
	{
		public CharacterType type;
		public int nameLocId;

		public CharacterDescr(CharacterType type, int nameId)
		{
			this.type = type;
			this.nameLocId = nameId;
		}
	}
}
