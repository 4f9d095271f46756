// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
using System.Collections.Generic;
public class GameManager : MonoBehaviour {
	public static bool ifshow;
	public static GameManager Instance { get { return null; } }
	public bool blockInput, disableAmmo, enableExtras, enableFPS, gatesUnlocked, gotRanged, gotSpecial, gotTarget, invertY, startedGameplay;
	public int bonesCount, mapItemSelected, missionNumberSelected, points, shotsFired, shotsHit;
	public string characterName, meleeName, rangedName, specialName;
	public float health;
	public MapItem[] mapItems;
	public CharacterItem GetCharacterItem(string name) { return null; }
	public MeleeItem GetMeleeItem(string name) { return null; }
	public RangedItem GetRangedItem(string name) { return null; }
	public bool ItemOwned(string name) { return false; }
	public bool ItemUnlocked(string name) { return false; }
	public void purchaseSucceeded(string name) {}
	public void RetrieveWeapon(Weapon w) {}
	public void StoreWeapon(Weapon w) {}
	public void retriveDevilMax(SpecialWeapon w) {}
	public void SaveGame() {}
	public void UnlockMapItems() {}
}
