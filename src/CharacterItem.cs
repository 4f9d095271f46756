/*
 * Serializable record for a character item: name, ownership and unlock flags, a cost in a
 * CURRENCY, level, contents and capacity, refill terms, and per-level arrays of upgrade cost,
 * damage and capacity.
 */
using UnityEngine;

[System.Serializable]
public class CharacterItem {
    public string itemName;
    public string nameCN;
    public bool itemOwned;
    /// <summary>
    /// New instances start unlocked unless set otherwise.
    /// </summary>
    public bool itemUnlocked = true;
    public string itemAnimName;
    public string itemDescription;
    public CURRENCY itemCurrency;
    public int itemCost;
    public int itemLevel;
    public int itemContents;
    public int itemCapacity;
    public int[] itemUpgradeCost;
    public int[] itemLevelDmg;
    public int[] itemLevelCapacity;
    public int itemRefillQuantity;
    public int itemRefillCost;
    public string itemSpecialName;
    //UID
    public string itemUID;
}
