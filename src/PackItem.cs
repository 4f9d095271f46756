/*
 * Serializable record for a pack: bone and skull quantities and the item names it unlocks and
 * grants.
 */
using UnityEngine;

[System.Serializable]
public class PackItem
{
	public string itemName;
	public int itemBoneQuantity;
	public int itemSkullQuantity;
	public string[] itemsUnlocked;
	public string[] itemsOwned;
	
	public string itemUID;
}
