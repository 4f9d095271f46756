/*
 * Keeps the player's progress across level loads. This covers currencies, the chosen loadout, and
 * per-item ownership, unlock, level and ammo state, held in arrays of records looked up by
 * case-insensitive name. Awake keeps the first instance, removes any later one and loads saved
 * values. Purchases end in Grant, which marks records owned, unlocks map entries and adds bones
 * and skulls, recursing through packs. Weapons copy ammo into the records with StoreWeapon and
 * back with RetrieveWeapon, and SaveGame writes everything to PlayerPrefs.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {

	//GameManager is a persistent singleton, so this is where we keep the static version of it
	private static GameManager _instance = null;

	// market try-on: an unowned item is equipped for show until the detail view closes
	public static bool ifshow = false;

	public bool blockInput, disableAmmo, enableExtras, enableFPS, invertY;
	public bool gotTarget, gotRanged, gotSpecial, gatesUnlocked, startedGameplay;
	public int bonesCount, skullsCount, points, shotsFired, shotsHit;
	public float health;
	public int mapItemSelected, missionNumberSelected;
	public string characterName = "max", specialName, meleeName = "tire iron", rangedName = "pistol";

	public CharacterItem[] characterItems;
	public MeleeItem[] meleeItems;
	public RangedItem[] rangedItems;
	public MapItem[] mapItems;
	public BoneItem[] boneItems;
	public PackItem[] packItems;

	/// <summary>
	/// Found on first use and cached. Unlike AudioManager it never creates one, so it is null when
	/// no GameManager exists.
	/// </summary>
	public static GameManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(GameManager)) as GameManager;
			}
			return _instance;
		}
	}

	void Awake() {
		// A later GameManager finds the first one already set and removes itself before loading,
		// so the kept state is not overwritten.
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		// Loads the saved values. Each read falls back to the current value, so keys that were
		// never saved keep the inspector's values.
		Prefs(false);
	}

	public CharacterItem GetCharacterItem(string name) {
		// Array.Find returns the first match or null. Compare with ignoreCase true lets "Pistol"
		// find a record named "pistol".
		return System.Array.Find(characterItems, i => string.Compare(i.itemName, name, true) == 0);
	}

	public MeleeItem GetMeleeItem(string name) {
		return System.Array.Find(meleeItems, i => string.Compare(i.itemName, name, true) == 0);
	}

	public RangedItem GetRangedItem(string name) {
		return System.Array.Find(rangedItems, i => string.Compare(i.itemName, name, true) == 0);
	}

	MapItem GetMapItem(string name) {
		return System.Array.Find(mapItems, i => string.Compare(i.itemName, name, true) == 0);
	}

	public bool ItemOwned(string name) {
		CharacterItem c = GetCharacterItem(name);
		MeleeItem m = GetMeleeItem(name);
		RangedItem r = GetRangedItem(name);
		return (c != null && c.itemOwned) || (m != null && m.itemOwned) || (r != null && r.itemOwned);
	}

	public bool ItemUnlocked(string name) {
		MapItem map = GetMapItem(name);
		return map != null && map.itemUnlocked;
	}

	// whatever paid for it (bones, skulls, the store's callback)
	public void purchaseSucceeded(string name) {
		Grant(name);
		if (MarketManager.Instance != null) {
			// Market views refresh through OnEquipChanged. Outside a market scene, Instance is
			// null and only the grant happens.
			MarketManager.Instance.BroadcastMessage("OnEquipChanged", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// A name may match several kinds of record at once, and each match takes effect. For example,
	/// with 10 bones, granting a bone item of 50 leaves 60. A pack adds its amounts, unlocks its
	/// itemsUnlocked and calls Grant again for each itemsOwned name.
	/// </summary>
	void Grant(string name) {
		CharacterItem c = GetCharacterItem(name);
		if (c != null) c.itemOwned = true;
		MeleeItem m = GetMeleeItem(name);
		if (m != null) m.itemOwned = true;
		RangedItem r = GetRangedItem(name);
		if (r != null) r.itemOwned = true;
		Unlock(name);
		BoneItem b = System.Array.Find(boneItems, i => string.Compare(i.itemName, name, true) == 0);
		if (b != null) {
			bonesCount += b.itemBoneQuantity;
			skullsCount += b.itemSkullQuantity;
		}
		PackItem p = System.Array.Find(packItems, i => string.Compare(i.itemName, name, true) == 0);
		if (p != null) {
			bonesCount += p.itemBoneQuantity;
			skullsCount += p.itemSkullQuantity;
			foreach (string n in p.itemsUnlocked) Unlock(n);
			foreach (string n in p.itemsOwned) Grant(n);
		}
	}

	void Unlock(string name) {
		MapItem map = GetMapItem(name);
		if (map != null) map.itemUnlocked = true;
	}

	// the boss of the selected zone is beaten
	public void UnlockMapItems() {
		// mapItemSelected indexes mapItems directly, so it must be in range. Each name in the
		// zone's itemsUnlocked is unlocked only if it names a map record.
		MapItem map = mapItems[mapItemSelected];
		map.itemOwned = true;
		foreach (string n in map.itemsUnlocked) Unlock(n);
	}

	public void StoreWeapon(Weapon w) {
		// Contents and capacity are cast to int, so a contents of 12.7 is stored as 12.
		MeleeItem m = GetMeleeItem(w.name);
		if (m != null) {
			m.itemContents = (int)w.contents;
			m.itemCapacity = (int)w.capacity;
		}
		RangedItem r = GetRangedItem(w.name);
		if (r != null) {
			r.itemContents = (int)w.contents;
			r.itemCapacity = (int)w.capacity;
		}
	}

	public void RetrieveWeapon(Weapon w) {
		MeleeItem m = GetMeleeItem(w.name);
		if (m != null) {
			w.contents = m.itemContents;
			w.capacity = m.itemCapacity;
			// Damage comes from itemLevelDmg at itemLevel, so that array needs an entry for every
			// level.
			w.damage = m.itemLevelDmg[m.itemLevel];
		}
		RangedItem r = GetRangedItem(w.name);
		if (r != null) {
			w.contents = r.itemContents;
			w.capacity = r.itemCapacity;
			w.damage = r.itemLevelDmg[r.itemLevel];
		}
		// This match is exact and case-sensitive, unlike the other lookups. A character whose
		// special weapon this is sets damage last, overriding the value above.
		CharacterItem c = System.Array.Find(characterItems, i => i.itemSpecialName == w.name);
		if (c != null) {
			w.damage = c.itemLevelDmg[c.itemLevel];
		}
	}

	public void retriveDevilMax(SpecialWeapon w) {
		CharacterItem c = GetCharacterItem("devil max");
		w.damage = c.itemLevelDmg[c.itemLevel];
	}

	public void SaveGame() {
		Prefs(true);
		PlayerPrefs.Save();
	}

	// saves the state to PlayerPrefs, or loads it back (keeping what is not saved yet)
	void Prefs(bool save) {
		bonesCount = Prefs(save, "bones", bonesCount);
		skullsCount = Prefs(save, "skulls", skullsCount);
		characterName = Prefs(save, "character", characterName);
		specialName = Prefs(save, "special", specialName);
		meleeName = Prefs(save, "melee", meleeName);
		rangedName = Prefs(save, "ranged", rangedName);
		// Only character records save capacity. Melee and ranged records save owned, level and
		// contents, and flags are stored as 1 or 0.
		foreach (CharacterItem i in characterItems) {
			i.itemOwned = Prefs(save, i.itemName + ".owned", i.itemOwned ? 1 : 0) == 1;
			i.itemLevel = Prefs(save, i.itemName + ".level", i.itemLevel);
			i.itemContents = Prefs(save, i.itemName + ".contents", i.itemContents);
			i.itemCapacity = Prefs(save, i.itemName + ".capacity", i.itemCapacity);
		}
		foreach (MeleeItem i in meleeItems) {
			i.itemOwned = Prefs(save, i.itemName + ".owned", i.itemOwned ? 1 : 0) == 1;
			i.itemLevel = Prefs(save, i.itemName + ".level", i.itemLevel);
			i.itemContents = Prefs(save, i.itemName + ".contents", i.itemContents);
		}
		foreach (RangedItem i in rangedItems) {
			i.itemOwned = Prefs(save, i.itemName + ".owned", i.itemOwned ? 1 : 0) == 1;
			i.itemLevel = Prefs(save, i.itemName + ".level", i.itemLevel);
			i.itemContents = Prefs(save, i.itemName + ".contents", i.itemContents);
		}
		foreach (MapItem i in mapItems) {
			i.itemOwned = Prefs(save, i.itemName + ".owned", i.itemOwned ? 1 : 0) == 1;
			i.itemUnlocked = Prefs(save, i.itemName + ".unlocked", i.itemUnlocked ? 1 : 0) == 1;
		}
	}

	/// <summary>
	/// When saving, the read right after the write returns the written value. When loading, the
	/// current value is the default, so a missing "bones" key leaves bonesCount unchanged.
	/// </summary>
	static int Prefs(bool save, string key, int value) {
		if (save) PlayerPrefs.SetInt(key, value);
		return PlayerPrefs.GetInt(key, value);
	}

	static string Prefs(bool save, string key, string value) {
		if (save) PlayerPrefs.SetString(key, value);
		return PlayerPrefs.GetString(key, value);
	}
}
