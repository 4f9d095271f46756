using UnityEngine;

public class MarketManager : MonoBehaviour {

	public enum Category { CHARACTERS, MELEE, RANGED, BONES, MAP }

	//MarketManager is the market scene's singleton, so this is where we keep the static version of it
	private static MarketManager _instance = null;

	public Category category = Category.CHARACTERS;
	public GameObject scrollBoxCharacters, scrollBoxMelee, scrollBoxRanged, scrollBoxBones, scrollBoxMap;
	// the market's tabs, one per category in Category's order
	public UIButton[] tabButtons;
	public ExpandedView _expandedView;
	public ExpandedMapView _expandedMapView;

	public static MarketManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(MarketManager)) as MarketManager;
			}
			return _instance;
		}
	}

	void Start() {
		foreach (UIButton tab in tabButtons) {
			tab.SetValueChangedDelegate(OnTabButton);
		}
		// zones unlocked since the scene was made show unlocked
		scrollBoxMap.BroadcastMessage("OnEquipChanged", null, SendMessageOptions.DontRequireReceiver);
		ShowCategory(category);
	}

	void OnTabButton(IUIObject obj) {
		ShowCategory((Category)System.Array.IndexOf(tabButtons, obj));
	}

	void ShowCategory(Category c) {
		category = c;
		GameObject[] scrollBoxes = { scrollBoxCharacters, scrollBoxMelee, scrollBoxRanged, scrollBoxBones, scrollBoxMap };
		for (int i = 0; i < scrollBoxes.Length; i++) {
			scrollBoxes[i].active = (i == (int)c);
		}
	}

	public bool BuyItem(string name, CURRENCY currency, int cost) {
		GameManager gameManager = GameManager.Instance;
		if (currency == CURRENCY.MONEY) {
			// the store calls purchaseSucceeded back once it is paid
			Prime31.Billing.purchaseProduct(name, gameManager.gameObject);
			return false;
		}
		if (currency == CURRENCY.BONES) {
			if (gameManager.bonesCount < cost) {
				PopupPanel.Instance.DoPopup(PopupData.PopupForm.INSUFFICENT_BONES);
				return false;
			}
			gameManager.bonesCount -= cost;
		} else if (currency == CURRENCY.SKULLS) {
			if (gameManager.skullsCount < cost) {
				PopupPanel.Instance.DoPopup(PopupData.PopupForm.INSUFFICENT_SKULLS);
				return false;
			}
			gameManager.skullsCount -= cost;
		}
		gameManager.purchaseSucceeded(name);
		return true;
	}

	public void LoadLevel(string sceneName) {
		Application.LoadLevel(sceneName);
	}
}
