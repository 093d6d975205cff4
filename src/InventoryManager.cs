/*
 * Defines the item catalogue (shurikens, scrolls, elixirs, coin packs and shuriken collections) as
 * inspector-configured lists, plus per-player ownership state kept in PlayerPrefs. Awake publishes
 * the component through the static Instance, sorts every list by its sort field and creates empty
 * lookup dictionaries. LoadPlayerPrefs must then be called with a player id. It rebuilds the
 * dictionaries, reads the owned, equipped and quantity values and fills each collection's member
 * and missing lists. SavePlayerPrefs and DeletePlayerPrefs write or remove the same keys, each
 * built from the player id, the item's shuriken id or string id, and a suffix.
 */
#define language_EN

using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Debug = UnityEngine.Debug;



using System;

public static class Inventory
{
	/// <summary>
	/// NONE marks a shuriken outside every collection; LoadPlayerPrefs skips such shurikens when it
	/// fills collection lists.
	/// </summary>
	public enum SHURIKEN_FAMILY											 
	{
		NONE						= -1,
		CLASSIC						= 0,
		POTTERY						= 1,
		SUSHI						= 2,
		SEALIFE						= 3,
		SOCIAL						= 4
	}
	
	/// <summary>
	/// Concatenating an enum with a string uses its member name, so PlayerPrefs keys carry the name
	/// rather than the number: player "p1" with SHURIKEN_CLASSIC_2 gives
	/// "p1SHURIKEN_CLASSIC_2_owned". Renaming a member therefore detaches its saved values.
	/// </summary>
	public enum SHURIKEN_ID
	{
		NONE						= -1,
		SHURIKEN_BASE				= 0,
		SHURIKEN_CLASSIC_1			= 1,
		SHURIKEN_CLASSIC_2			= 2,
        SHURIKEN_CLASSIC_3          = 3,
        SHURIKEN_CLASSIC_4          = 4,
        SHURIKEN_CLASSIC_5          = 5,
		SHURIKEN_POTTERY_1			= 6,
		SHURIKEN_POTTERY_2			= 7,
        SHURIKEN_POTTERY_3          = 8,
        SHURIKEN_POTTERY_4          = 9,
        SHURIKEN_POTTERY_5          = 10,
		SHURIKEN_SUSHI_1			= 11,
		SHURIKEN_SUSHI_2			= 12,
        SHURIKEN_SUSHI_3            = 13,
        SHURIKEN_SUSHI_4            = 14,
        SHURIKEN_SUSHI_5            = 15,
		SHURIKEN_SEALIFE_1			= 16,
		SHURIKEN_SEALIFE_2			= 17,
        SHURIKEN_SEALIFE_3          = 18,
        SHURIKEN_SEALIFE_4          = 19,
        SHURIKEN_SEALIFE_5          = 20,
		GOLDEN_SHURIKEN				= 21,
		GOOGLEPLUS_SHURIKEN			= 22
	}
	
	/// <summary>
	/// Categories are the keys of ScrollItemDictionary, so ScrollItems may hold at most one scroll
	/// per category; a duplicate makes LoadPlayerPrefs throw on Add.
	/// </summary>
	public enum SCROLL_CATEGORY                           
	{
		NONE						= -1,
		DRAGONSHURIKEN				= 0,
		SHIELDS						= 1,
		KUNAI						= 2,
		KUNAI_STORM					= 3
	}
	
	[System.Serializable]
	public class ScrollItem
	{
		public SCROLL_CATEGORY		category;
		
		public GameObject			prefab;
		public string				id;
		public string				name;
		[Multiline]
		public string				description;
		
		public Sprite				icoSprite;
		public string				icoSpriteName;
		
		public string				sndActivationName;
		public string				sndActivationLoopName;
		
		/// <summary>
		/// These NonSerialized fields hold runtime player state rather than catalogue data and are
		/// filled by LoadPlayerPrefs.
		/// </summary>
		[NonSerialized]
		public bool					owned;
		[NonSerialized]
		public bool					equipped;
		
		public float				duration					= 5.0f;

		public CURRENCY_TYPE		currencyType;
		public int					cost;
		public int					sort;
		
		[NonSerialized]
		public int					quantity					= -1;
	}
	
	[System.Serializable]
	public class ShurikenItem
	{
		public SHURIKEN_ID			shurikenId;
		public SHURIKEN_FAMILY		family;
		
		public GameObject			prefab;
		public string				name;
		[Multiline]
		public string				description;
		
		public Sprite				icoSprite;
		public string				icoSpriteName;
		
		[NonSerialized]
		public bool					owned;
		[NonSerialized]
		public bool					equipped;
		
		public CURRENCY_TYPE		currencyType;
		public int					cost;
		public int					sort;
		
		[NonSerialized]
		public int					quantity					= -1;
	}
	
	[System.Serializable]
	public class ElixirItem
	{
		public string				id;
		public string				name;
		[Multiline]
		public string				description;
		
		public CURRENCY_TYPE		currencyType;
		public int					cost;
		
		public int					lifes;
		public int					sort;
	}
	
	[System.Serializable]
	public class CoinPackItem
	{
		public string				id;
		public string				name;
		[Multiline]
		public string				description;
		
		public Sprite				icoSprite;
		public string				icoSpriteName;
		
		public CURRENCY_TYPE		currencyType;
		public float				cost;
		public int					coins;
		public int					sort;
	}

	[System.Serializable]
	public class ShurikenCollection
	{
		public SHURIKEN_FAMILY		id;
		public string				name;
		[Multiline]
		public string				description;
		
		public CURRENCY_TYPE		currencyType;
		public int					cost;
		
		public Sprite				icoSprite;
		public string				icoSpriteName;

		public int					sort;
		
		/// <summary>
		/// Both lists stay null until LoadPlayerPrefs builds them: the first gets every shuriken of
		/// this family, the second only those not owned.
		/// </summary>
		[NonSerialized]
		public List<SHURIKEN_ID>	shurikenCategories;
		[NonSerialized]
		public List<SHURIKEN_ID>	shurikenCategoriesMissing;
		
		/// <summary>
		/// A family with no unowned shuriken, including one with no shurikens at all, counts as
		/// completed. Calling this before LoadPlayerPrefs throws, because the missing list is still
		/// null.
		/// </summary>
		public bool IsCompleted()
		{
			return this.shurikenCategoriesMissing.Count == 0;
			//-------------------------------------------
		}
	}
}

public class InventoryManager : MonoBehaviour
{
	public static InventoryManager Instance;
	
	/// <summary>
	/// Sorting puts the lowest sort value at index 0 of ShurikenItems. That item is owned by
	/// default and is the equip fallback in LoadPlayerPrefs. The empty dictionaries let lookups
	/// made before loading miss instead of hitting null.
	/// </summary>
	void Awake()
	{
		Instance = this;
		//--------	
		
		ShurikenItems			= this.ShurikenItems	.OrderBy(x => x.sort).ToList();
		ScrollItems				= this.ScrollItems		.OrderBy(x => x.sort).ToList();
		ElixirItems				= this.ElixirItems		.OrderBy(x => x.sort).ToList();
		CoinPackItems			= this.CoinPackItems	.OrderBy(x => x.sort).ToList();
		ShurikenCollections		= this.ShurikenCollections.OrderBy(x => x.sort).ToList();
        
		ShurikenItemDictionary		= new Dictionary<Inventory.SHURIKEN_ID, Inventory.ShurikenItem>();
		ScrollItemDictionary		= new Dictionary<Inventory.SCROLL_CATEGORY, Inventory.ScrollItem>();
		ElixirItemDictionary		= new Dictionary<string, Inventory.ElixirItem>();
		CoinPackItemDictionary		= new Dictionary<string, Inventory.CoinPackItem>();

		ShurikenCollectionsDictionary	= new Dictionary<Inventory.SHURIKEN_FAMILY, Inventory.ShurikenCollection>();
	}
	
	void OnDestroy()
	{
		Instance = null;
		//--------------
	}
	
	/// <summary>
	/// Collections are indexed first because the shuriken loop looks them up by family. A shuriken
	/// whose family has no entry in ShurikenCollections throws KeyNotFoundException. Duplicate ids
	/// in any list make Add throw.
	/// </summary>
	public void LoadPlayerPrefs(string playerId)
	{
		ShurikenCollectionsDictionary	= new Dictionary<Inventory.SHURIKEN_FAMILY, Inventory.ShurikenCollection>();
        
        int count = this.ShurikenCollections.Count;
		for(int i = 0; i < count; i++)
		{
			Inventory.ShurikenCollection item	= this.ShurikenCollections[i];
			item.shurikenCategories			= new List<Inventory.SHURIKEN_ID>();
			item.shurikenCategoriesMissing	= new List<Inventory.SHURIKEN_ID>();
			
			ShurikenCollectionsDictionary.Add(item.id, item);			
		}
        
		ShurikenItemDictionary		= new Dictionary<Inventory.SHURIKEN_ID, Inventory.ShurikenItem>();
		
		bool equippedFound				= false;
		
		count						= this.ShurikenItems.Count;
		for(int i = 0; i < count; i++)
		{
			Inventory.ShurikenItem item	= this.ShurikenItems[i];
			
            // The default of 1 for i == 0 means a fresh player owns the first sorted shuriken.
            item.owned					= PlayerPrefs.GetInt(playerId + item.shurikenId + "_owned", i == 0 ? 1 : 0) == 1;
            item.equipped				= PlayerPrefs.GetInt(playerId + item.shurikenId + "_equipped", 0) == 1;
			
			if(item.family != Inventory.SHURIKEN_FAMILY.NONE)
			{
				// Every shuriken of the family is recorded, and unowned ones are also listed as
				// missing, which is what IsCompleted tests.
				ShurikenCollectionsDictionary[item.family].shurikenCategories.Add(item.shurikenId);
				
				if(item.owned == false)
				{
					ShurikenCollectionsDictionary[item.family].shurikenCategoriesMissing.Add(item.shurikenId);
				}
			}
			
			ShurikenItemDictionary.Add(item.shurikenId, item);
			
			if(item.equipped == true)
				equippedFound	= true;
		}
		
		// With no equipped shuriken saved, the first one is equipped in memory; it is persisted
		// only by a later SavePlayerPrefs.
		if(equippedFound == false)
			this.ShurikenItems[0].equipped = true;

		ScrollItemDictionary		= new Dictionary<Inventory.SCROLL_CATEGORY, Inventory.ScrollItem>();
		
		count						= this.ScrollItems.Count;
		for(int i = 0; i < count; i++)
		{
			Inventory.ScrollItem item	= this.ScrollItems[i];
			
            item.owned					= PlayerPrefs.GetInt(playerId + item.id + "_owned"		, 0) == 1;
			item.equipped				= PlayerPrefs.GetInt(playerId + item.id + "_equipped"	, 0) == 1;
			// Missing keys load as not owned, not equipped and quantity 0.
			item.quantity				= PlayerPrefs.GetInt(playerId + item.id + "_quantity"	, 0);
			
			ScrollItemDictionary.Add(item.category, item);
		}
		
		// Elixirs and coin packs carry no player state; they are only indexed by their string id.
		ElixirItemDictionary		= new Dictionary<string, Inventory.ElixirItem>();
		
		count						= this.ElixirItems.Count;
		for(int i = 0; i < count; i++)
		{
			Inventory.ElixirItem item	= this.ElixirItems[i];
			
			ElixirItemDictionary.Add(item.id, item);
		}
		
		CoinPackItemDictionary		= new Dictionary<string, Inventory.CoinPackItem>();
		
		count						= this.CoinPackItems.Count;
		for(int i = 0; i < count; i++)
		{
			Inventory.CoinPackItem item	= this.CoinPackItems[i];
			
			CoinPackItemDictionary.Add(item.id, item);
		}
	}
	
	/// <summary>
	/// Only shurikens and scrolls are written. Collection lists are derived, not stored, and are
	/// rebuilt from the owned flags on the next LoadPlayerPrefs.
	/// </summary>
	public void SavePlayerPrefs(string playerId)
	{
		int count				= this.ShurikenItems.Count;
		for(int i = 0; i < count; i++)
		{
			Inventory.ShurikenItem item	= this.ShurikenItems[i];
			
			// Booleans are stored as 1 or 0, matching the == 1 test used when loading.
			PlayerPrefs.SetInt(playerId + item.shurikenId + "_owned"	, item.owned ? 1 : 0);
			PlayerPrefs.SetInt(playerId + item.shurikenId + "_equipped"	, item.equipped ? 1 : 0);
		}
		
		count					= this.ScrollItems.Count;
		for(int i = 0; i < count; i++)
		{
			Inventory.ScrollItem item	= this.ScrollItems[i];
			
			PlayerPrefs.SetInt(playerId + item.id + "_owned"	, item.owned ? 1 : 0);
			PlayerPrefs.SetInt(playerId + item.id + "_equipped"	, item.equipped ? 1 : 0);
			PlayerPrefs.SetInt(playerId + item.id + "_quantity"	, item.quantity);
		}
	}
	
	/// <summary>
	/// Removes exactly the keys SavePlayerPrefs writes. The next LoadPlayerPrefs then falls back to
	/// defaults: first shuriken owned and equipped, scrolls unowned with quantity 0.
	/// </summary>
	public void DeletePlayerPrefs(string playerId)
	{
		int count				= this.ShurikenItems.Count;
		for(int i = 0; i < count; i++)
		{
			Inventory.ShurikenItem item	= this.ShurikenItems[i];
			
			PlayerPrefs.DeleteKey(playerId + item.shurikenId + "_owned");
			PlayerPrefs.DeleteKey(playerId + item.shurikenId + "_equipped");
		}
		
		count					= this.ScrollItems.Count;
		for(int i = 0; i < count; i++)
		{
			Inventory.ScrollItem item	= this.ScrollItems[i];
			
			PlayerPrefs.DeleteKey(playerId + item.id + "_owned");
			PlayerPrefs.DeleteKey(playerId + item.id + "_equipped");
			PlayerPrefs.DeleteKey(playerId + item.id + "_quantity");
		}
	}
	
	#region ShurikenItems
	
	/// <summary>
	/// Reordered by sort in Awake, so the inspector order does not decide index 0.
	/// </summary>
	public List<Inventory.ShurikenItem>						ShurikenItems;	
	
	#endregion

	#region ScrollItems
	
	public List<Inventory.ScrollItem>						ScrollItems;	
	
	#endregion
	
	#region ElixirItems
	
	public List<Inventory.ElixirItem>						ElixirItems;
	
	#endregion
	
	#region CoinPackItems
	
	public	List<Inventory.CoinPackItem>					CoinPackItems;
	
	#endregion
	
	#region ShurikenCollections
	
	public List<Inventory.ShurikenCollection>				ShurikenCollections;
	
	#endregion
	
	#region DIC
	
	/// <summary>
	/// Filled by LoadPlayerPrefs with the same item objects the lists hold, so a change to owned or
	/// equipped made through a dictionary is seen through the list and saved.
	/// </summary>
	public Dictionary<Inventory.SHURIKEN_ID	, Inventory.ShurikenItem>			ShurikenItemDictionary;
	public Dictionary<Inventory.SCROLL_CATEGORY, Inventory.ScrollItem>			ScrollItemDictionary;
	public Dictionary<string, Inventory.ElixirItem>								ElixirItemDictionary;
	public Dictionary<string, Inventory.CoinPackItem>							CoinPackItemDictionary;

	public Dictionary<Inventory.SHURIKEN_FAMILY, Inventory.ShurikenCollection>	ShurikenCollectionsDictionary;
	
	#endregion
}
