/*
 * Shop card for a playable character. Start shows the name, a price with an icon chosen by
 * currency, damage and health, then hides the buy or equip controls depending on ownership. Update
 * re-reads current health from GameManager every frame. OnEquipChanged resyncs level, capacity and
 * health and picks the Equipped, Owned or price state. Equipping writes the chosen name into
 * GameManager and broadcasts OnEquipChanged under the parent, so every sibling card refreshes.
 */
using System;
using UnityEngine;

public class CharacterBox : MonoBehaviour {
	public string itemName;
	public string nameCN;
	public string itemAnimName;
	public string itemDescription;
	public string itemSpecialName;
	public CURRENCY itemCurrency = CURRENCY.BONES;
	public int itemCost = 0;
	public int itemLevel = 0;
	public int itemLevelMax = 0;	
	public int itemContents = 0;
	public int itemCapacity = 0;
	public int[] itemUpgradeCost = null;
	public int[] itemLevelDmg = null;
	public int[] itemLevelCapacity = null;
	public int itemRefillQuantity = 0;
	public int itemRefillCost = 0;
	public string itemUID;
	public SpriteText nameText;
	public SpriteText costText;
	public SpriteText dmgText;
	public SpriteText hpText;
	public PackedSprite costIcon;
	public PackedSprite statusOverlay;
	public PackedSprite thumbnail;
	public UIButton buyButton;
	public UIButton equipButton;
	public UIButton expandButton;
	public Transform costRoot;
	public AudioClip buttonClick;

	AudioManager audioManager;
	GameManager gameManager;
	ExpandedView expandedView;
	
	void Start( ) {
		gameManager = GameManager.Instance;
		audioManager = AudioManager.Instance;
		expandedView = MarketManager.Instance._expandedView;
		itemName = itemName.ToLower();
		nameText.Text = nameCN;
		// Any currency other than BONES or MONEY falls through to the skulls icon. Only MONEY gets
		// the 元 suffix.
		if (itemCurrency == CURRENCY.BONES) {
			costText.Text =  itemCost.ToString( );
			costIcon.PlayAnim( "bones" );
		} else if (itemCurrency == CURRENCY.MONEY) {
			costText.Text =  itemCost.ToString( ) + "元";
			costIcon.PlayAnim( "money" );
		} else {
			costText.Text =  itemCost.ToString( );
			costIcon.PlayAnim( "skulls" );
		}
		
		// Needs itemLevelDmg to be non-null with at least itemLevel + 1 entries; with itemLevel 2
		// the array must hold three values.
		dmgText.Text =  "伤害:" + itemLevelDmg[itemLevel].ToString( );
		hpText.Text = "生命值: " + itemContents.ToString( ) + "/" + itemCapacity.ToString( );
			
		buyButton.SetValueChangedDelegate(OnBuyButton);
		equipButton.SetValueChangedDelegate(OnEquipButton);
		expandButton.SetValueChangedDelegate(OnExpandButton);
		
		if (gameManager.ItemOwned(itemName)) {
			buyButton.gameObject.SetActiveRecursively(false);
		} else {
			statusOverlay.gameObject.SetActiveRecursively(false);
			equipButton.gameObject.SetActiveRecursively(false);
		}
		OnEquipChanged( );
	}

	void Update() {
		// Assumes GetCharacterItem returns an entry for this name. Capacity is not refreshed here,
		// only in OnEquipChanged.
		itemContents = GameManager.Instance.GetCharacterItem(itemName).itemContents;
		hpText.Text = "生命值: " + itemContents.ToString( ) + "/" + itemCapacity.ToString( );
	}

	void OnBuyButton(IUIObject obj) {
		audioManager.PlaySnd(buttonClick);
		// A MONEY purchase leaves the card unchanged here even when BuyItem returns true.
		if (MarketManager.Instance.BuyItem(itemName, itemCurrency, itemCost) && itemCurrency!=CURRENCY.MONEY) {
			buyButton.gameObject.SetActiveRecursively(false);
			statusOverlay.gameObject.SetActiveRecursively(true);
			OnEquipChanged( );
		}
	}
	
	void OnEquipButton(IUIObject obj) {
		audioManager.PlaySnd(buttonClick);
		gameManager.characterName = itemName;
		gameManager.specialName = itemSpecialName;
		// BroadcastMessage reaches the parent and all its children, this card included, so the
		// previously equipped card switches to Owned. DontRequireReceiver skips objects that lack
		// the method.
		transform.parent.BroadcastMessage("OnEquipChanged", null, SendMessageOptions.DontRequireReceiver);
		OnEquipChanged( );
	}
	
	void OnExpandButton(IUIObject obj) {
		if (expandedView.gameObject.active) {
			return;
		}
		audioManager.PlaySnd(buttonClick);
		expandedView.itemName = itemName;
		expandedView.itemAnimName = itemAnimName;
		expandedView.itemSpecialName = itemSpecialName;
		expandedView.itemDescription = itemDescription;
		expandedView.itemCurrency = itemCurrency;
		expandedView.itemCost = itemCost;
		expandedView.itemContents = itemContents;
		expandedView.itemCapacity = itemCapacity;
		expandedView.itemLevel = itemLevel;
		expandedView.itemLevelMax = itemLevelMax;
		// Each new array is replaced on the next line, so the view ends up holding this card's own
		// array instances, not copies.
		expandedView.itemUpgradeCost = new int[itemLevelMax];
		expandedView.itemUpgradeCost = itemUpgradeCost;
		expandedView.itemLevelDmg = new int[itemLevelMax];
		expandedView.itemLevelDmg = itemLevelDmg;
		expandedView.itemLevelCapacity = new int[itemLevelMax];
		expandedView.itemLevelCapacity = itemLevelCapacity;
		expandedView.itemRefillQuantity = itemRefillQuantity;
		expandedView.itemRefillCost = itemRefillCost;
		expandedView.gameObject.SetActiveRecursively(true);		
	}
	
	void OnEquipChanged( ) {
		thumbnail.PlayAnim( itemAnimName );
		if (gameManager.ItemOwned(itemName)) {
			
			// Level, capacity and health are read from GameManager so that upgrades made elsewhere
			// show here. dmgText then indexes itemLevelDmg with that level.
			itemLevel = GameManager.Instance.GetCharacterItem(itemName).itemLevel;
			dmgText.Text =  "伤害:" + itemLevelDmg[itemLevel].ToString( );
			itemCapacity = GameManager.Instance.GetCharacterItem(itemName).itemCapacity;
			itemContents = GameManager.Instance.GetCharacterItem(itemName).itemContents;
			hpText.Text = "生命值: " + itemContents.ToString( ) + "/" + itemCapacity.ToString( );
			
			buyButton.gameObject.SetActiveRecursively(false);
			statusOverlay.gameObject.SetActiveRecursively(true);
			if (gameManager.characterName == itemName) {
				statusOverlay.PlayAnim( "Equipped" );
				equipButton.gameObject.SetActiveRecursively(false);
				
				// The weapon is switched only when a WeaponManager exists and the market is on the
				// characters category.
				if (WeaponManager.Instance != null && MarketManager.Instance.category == MarketManager.Category.CHARACTERS) {
						WeaponManager.Instance.ActivateWeapon(itemSpecialName);
					}
					
			} else {
				statusOverlay.PlayAnim( "Owned" );
				equipButton.gameObject.SetActiveRecursively(true);
			}
			costRoot.gameObject.SetActiveRecursively(false);
		} else if(GameManager.ifshow) {
			if(gameManager.characterName == itemName){
				statusOverlay.PlayAnim( "Equipped" );

				if (WeaponManager.Instance != null && MarketManager.Instance.category == MarketManager.Category.CHARACTERS) {
					WeaponManager.Instance.ActivateWeapon(itemSpecialName);
				}
			}

		} else {
			costRoot.gameObject.SetActiveRecursively(true);
		}
	}
}
