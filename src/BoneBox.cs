/*
 * Shop entry for a bone pack bought with real money. Start fills in the label and the price and
 * wires the two buttons. The expand button copies this entry's fields into the shared ExpandedView
 * before showing it.
 */
using System;
using UnityEngine;

public class BoneBox : MonoBehaviour {
	public string itemName;
	public string itemAnimName;
	public string itemDescription;
	public int itemBoneQuantity;
	public int itemSkullQuantity;
	public string itemUID;
	public SpriteText nameText;
	public SpriteText costText;
	public SuperSprite thumbnail;
	public UIButton buyButton;
	public UIButton expandButton;
	public AudioClip buttonClick;

	AudioManager audioManager;
	ExpandedView expandedView;
	
	void Start( ) {
		audioManager = AudioManager.Instance;
		expandedView = MarketManager.Instance._expandedView;
		itemName = itemName.ToLower();
		nameText.Text = itemName;

		buyButton.SetValueChangedDelegate(OnBuyButton);
		expandButton.SetValueChangedDelegate(OnExpandButton);

		// Only these three names get a price. Any other name leaves costText as it was set in the
		// scene.
		if (itemName == "1000 骨头") {
			costText.Text =  Color.green + "    3 元" ;
		} else if (itemName == "3000 骨头") {
			costText.Text =  Color.green + "     6 元" ;
		} else if (itemName == "6000 骨头") {
			costText.Text =  Color.green + "      9 元" ;
		}
		OnEquipChanged( );
	}
	
	void OnBuyButton(IUIObject obj) {
		audioManager.PlaySnd(buttonClick);
		// The cost passed here is always 0 and the currency is always MONEY, whatever the entry
		// holds.
		MarketManager.Instance.BuyItem(itemName, CURRENCY.MONEY, 0);
	}
	
	void OnExpandButton(IUIObject obj) {
		// Ignores the tap while the shared view is already open, so one entry cannot overwrite
		// another entry's details.
		if (expandedView.gameObject.active) {
			return;
		}
		audioManager.PlaySnd(buttonClick);
		expandedView.itemName = itemName;
		expandedView.itemAnimName = itemAnimName;
		expandedView.itemSpecialName =  null;
		expandedView.itemDescription = itemDescription;
		expandedView.itemCurrency = CURRENCY.MONEY;
		expandedView.itemCost = 0;
		// Bone and skull quantities reuse the view's contents and capacity fields.
		expandedView.itemContents = itemBoneQuantity;
		expandedView.itemCapacity = itemSkullQuantity;
		expandedView.itemRefillQuantity = 0;
		expandedView.itemRefillCost = 0;
		expandedView.itemLevel = 0;
		expandedView.itemLevelMax = 0;
		expandedView.itemUpgradeCost =  null;
		expandedView.itemLevelDmg =  null;
		
		expandedView.gameObject.SetActiveRecursively(true);		
	}
	
	void OnEquipChanged( ) {
		thumbnail.PlayAnim( itemAnimName );
	}
}
