/*
 * Serializable record for a map: hidden, owned and unlocked flags, display text, level, a scene
 * name and the item names it unlocks.
 */
using UnityEngine;

[System.Serializable]
public class MapItem
{
	public string itemName;
	public bool itemHidden;
	public bool itemOwned;
	/// <summary>
	/// New instances start unlocked.
	/// </summary>
	public bool itemUnlocked = true;
	public string itemAnimName;
	public string itemTitle;
	public string itemDescription;
	public string itemBonusDescription;
	public int itemLevel;
	public string itemSceneName;
	public string[] itemsUnlocked;
	public string itemUID;
}
