/*
 * Serializable record for a melee item: ownership, a CURRENCY cost, level, contents and capacity,
 * refill terms, and per-level upgrade cost and damage arrays.
 */
using System;

[System.Serializable]
public class MeleeItem
{
    public string itemName;
    public string nameCN;
    public bool itemOwned;
    /// <summary>
    /// Starts unlocked unless set otherwise.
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
    public int itemRefillQuantity;
    public int itemRefillCost;

}
