/*
 * Keeps a fixed set of named storage item counters, one field per item, each built with its string
 * id. GetAllResources lists the live fields in a fixed order that GetCopy uses to pair source and
 * target by index. GetResourceByName maps an id back to its field, and the static IsResource
 * answers membership without an instance. The id in each constructor, both switches and the array
 * must stay identical when an item is added or renamed.
 */
using System;
using UnityEngine;

[Serializable]
public class StorageResources
{
	public StorageResource leather = new StorageResource("Scraps of leather"); // Кожа                 "Scraps of leather"
	public StorageResource wool = new StorageResource("A ball of wool"); // Шерсть                "A ball of wool"

	public StorageResource boneFragment = new StorageResource("Bone fragment");
	public StorageResource stick = new StorageResource("Stick");
	public StorageResource coal = new StorageResource("Coal");

	public StorageResource alcohol = new StorageResource("Alcohol");
	public StorageResource metal = new StorageResource("Metal");
	public StorageResource emptyBottle = new StorageResource("EmptyBottle");

	public StorageResource rag = new StorageResource("Rag");
	public StorageResource mechanism = new StorageResource("Parts of the mechanism");
	public StorageResource slime = new StorageResource("Poisonous slime");
	public StorageResource flesh = new StorageResource("Desecrated flesh");
	public StorageResource bones = new StorageResource("Desecrated bones");
	public StorageResource secret = new StorageResource("Deep Ones Secret");
	public StorageResource selections = new StorageResource("UbbaSelections");
	public StorageResource profanePrayer = new		StorageResource("ProfanePrayer" );
	public StorageResource ritualPictograms = new	StorageResource("RitualPictograms" );
	public StorageResource darkCharm = new			StorageResource("DarkCharm" );
	public StorageResource akloGlyphs = new			StorageResource("AkloGlyphs" );
	public StorageResource viewingCrystals = new	StorageResource("ViewingCrystals" );
	public StorageResource sketchMap = new			StorageResource("SketchMap" );
	public StorageResource sketchNude = new			StorageResource("SketchNude" );
	public StorageResource sketchCaricature = new StorageResource("SketchCaricature" );
	public StorageResource shoppingList = new StorageResource("ShoppingList" );
	
	public StorageResource murderMachine = new StorageResource("MurderMachine" );
	public StorageResource milkShubniggurath = new StorageResource("Milk of Shub Niggurath" );
	public StorageResource cometPart = new StorageResource("Comet Part" );
	public StorageResource servitorPipe = new StorageResource("Servitor Pipe" );
	public StorageResource greenFlame = new StorageResource("Green Flame" );
	public StorageResource cthulhuIdol = new StorageResource("Cthulhu Idol" );
	public StorageResource cthulhuianTendril = new StorageResource("Cthulhuian Tendril" );
	public StorageResource yellowKingPages = new StorageResource("Yellow King Pages" );
	public StorageResource azathothEquation = new StorageResource("Azathoth Equation" );
	public StorageResource lustShubniggurath = new StorageResource("Lust of Shub Niggurath" );
	public StorageResource redDodecahedron = new StorageResource("Red Dodecahedron" );

	/// <summary>
	/// Returns the live field objects, not copies, so setting an element's amount changes this
	/// storage. The array order differs slightly from the field order, which is harmless because
	/// each caller pairs elements only through this same method.
	/// </summary>
	public StorageResource[] GetAllResources()
	{
		return new StorageResource[]
		{
			leather, wool, boneFragment, stick, coal, alcohol, metal, emptyBottle, rag, mechanism, slime, flesh, bones, secret, selections,
			profanePrayer, ritualPictograms, darkCharm, akloGlyphs, viewingCrystals, sketchMap, sketchNude, 
			sketchCaricature, murderMachine, shoppingList, milkShubniggurath, cometPart, servitorPipe, greenFlame, cthulhuIdol,
			cthulhuianTendril, yellowKingPages, azathothEquation, lustShubniggurath, redDodecahedron
		};
	}

	/// <summary>
	/// Matches the exact, case-sensitive id given to each field's constructor. For example, "Parts
	/// of the mechanism" yields mechanism. An unknown or null id matches no case and returns null.
	/// </summary>
	public StorageResource GetResourceByName(string id)
	{
		switch (id)
		{
			case "AkloGlyphs": return akloGlyphs;
			case "Alcohol": return alcohol;
			case "Bone fragment": return boneFragment;
			case "Coal": return coal;
			case "DarkCharm": return darkCharm;
			case "Metal": return metal;
			case "EmptyBottle":	return emptyBottle;
			case "Parts of the mechanism": return mechanism;
			case "Poisonous slime": return slime;
			case "Desecrated flesh": return flesh;
			case "Scraps of leather": return leather;
			case "Desecrated bones": return bones;
			case "MurderMachine": return murderMachine;
			case "ProfanePrayer": return profanePrayer;
			case "Rag": return rag;
			case "RitualPictograms": return ritualPictograms;
			case "Deep Ones Secret": return secret;
			case "ShoppingList": return shoppingList;
			case "SketchCaricature": return sketchCaricature;
			case "SketchMap": return sketchMap;
			case "SketchNude": return sketchNude;
			case "Stick": return stick;
			case "UbbaSelections": return selections;
			case "ViewingCrystals": return viewingCrystals;
			case "A ball of wool": return wool;
			case "Milk of Shub Niggurath": return milkShubniggurath;
			case "Comet Part": return cometPart;
			case "Servitor Pipe": return servitorPipe;
			case "Green Flame": return greenFlame;
			case "Cthulhu Idol": return cthulhuIdol;
			case "Cthulhuian Tendril": return cthulhuianTendril;
			case "Yellow King Pages": return yellowKingPages;
			case "Azathoth Equation": return azathothEquation;
			case "Lust of Shub Niggurath": return lustShubniggurath;
			case "Red Dodecahedron": return redDodecahedron;
		}
		
		return null;
	}

	/// <summary>
	/// A new instance already has every field with its id, so only amounts are copied. Writing
	/// amount directly skips clamping and raises no OnChange, and the copy's events start with no
	/// subscribers.
	/// </summary>
	public StorageResources GetCopy()
	{
		var copy = new StorageResources();
		var source = GetAllResources();
		var target = copy.GetAllResources();
		// Both arrays come from GetAllResources, so index i names the same item on each side.
		for (int i = 0; i < source.Length; i++)
			target[i].amount = source[i].amount;
		return copy;
	}

	/// <summary>
	/// Lists the same 35 ids as GetResourceByName, so it returns true exactly where that method
	/// would return a field. A new item must be added to both switches.
	/// </summary>
	public static bool IsResource(string id)
	{
		switch (id)
		{
			case "AkloGlyphs": 
			case "Alcohol": 
			case "Bone fragment": 
			case "Coal": 
			case "DarkCharm": 
			case "Metal": 
			case "EmptyBottle":
			case "Parts of the mechanism": 
			case "Poisonous slime": 
			case "Desecrated flesh": 
			case "Scraps of leather": 
			case "Desecrated bones": 
			case "MurderMachine": 
			case "ProfanePrayer": 
			case "Rag": 
			case "RitualPictograms": 
			case "Deep Ones Secret": 
			case "ShoppingList": 
			case "SketchCaricature": 
			case "SketchMap": 
			case "SketchNude": 
			case "Stick": 
			case "UbbaSelections": 
			case "ViewingCrystals": 
			case "A ball of wool": 
			case "Milk of Shub Niggurath": 
			case "Comet Part": 
			case "Servitor Pipe": 
			case "Green Flame": 
			case "Cthulhu Idol": 
			case "Cthulhuian Tendril": 
			case "Yellow King Pages": 
			case "Azathoth Equation": 
			case "Lust of Shub Niggurath": 
			case "Red Dodecahedron": 
		
				return true;
				
		}
		
		return false;
	}
}

/// <summary>
/// One item counter pairing an id with an amount. The Value setter clamps and notifies, while the
/// public amount field can be written without either.
/// </summary>
[Serializable]
public class StorageResource
{
	public string itemID;
	public int amount;

	/// <summary>
	/// Leaves itemID null until it is set from outside.
	/// </summary>
	public StorageResource() { }
	public StorageResource(string id)
	{
		itemID = id;
	}

	public int Value
	{
		get => amount;
		set
		{
			// For example, setting Value to -5 logs an error, stores 0 and raises OnChange with 0.
			if(value < 0) Debug.LogError("You tried to give the " + itemID + " a negative amount");
			amount = Mathf.Max(0, value);
			OnChange?.Invoke(amount);
		}
	}

	/// <summary>
	/// Subscribers receive the stored amount after clamping, not the requested value.
	/// </summary>
	public event Action<int> OnChange;
}
