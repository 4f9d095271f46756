// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class MarketManager : MonoBehaviour {
	public enum Category { CHARACTERS, MELEE, RANGED, BONES, MAP }
	public static MarketManager Instance { get { return null; } }
	public ExpandedMapView _expandedMapView;
	public ExpandedView _expandedView;
	public Category category;
	public GameObject scrollBoxCharacters, scrollBoxMelee, scrollBoxRanged;
	public bool BuyItem(string name, CURRENCY currency, int cost) { return false; }
	public void LoadLevel(string sceneName) {}
}
