/*
 * Fills a market detail panel for one item from its public item fields and handles the panel's
 * buy, equip, upgrade, refill and close buttons. OnEnable blocks game input and redraws through
 * OnEquipChanged, and OnDisable releases the block. Each action that changes ownership, level,
 * contents or the equipped name writes to GameManager. It then broadcasts OnEquipChanged to the
 * scroll box of the current MarketManager category so list entries redraw, and finally redraws
 * itself. Viewing an unowned item assigns it as the equipped one and sets GameManager.ifshow;
 * restore, run on close, clears the flag and resets the name.
 */
using UnityEngine;

public class ExpandedView : MonoBehaviour
{
    public string itemName;
    public string itemAnimName;
    public string itemSpecialName;
    public string itemDescription;
    public string itemUID;
    public CURRENCY itemCurrency;
    public int itemCost;
    public int itemLevel;
    public int itemLevelMax;
    /// <summary>
    /// Indexed by the current level to price the next upgrade; OnEquipChanged sets itemLevelMax to
    /// its length minus one, so three costs give levels 0 to 2, and null means the item has no
    /// upgrades.
    /// </summary>
    public int[] itemUpgradeCost;
    /// <summary>
    /// itemLevelDmg is indexed by itemLevel for the damage text, and null hides that text;
    /// itemLevelCapacity is read at the new level when a character is upgraded.
    /// </summary>
    public int[] itemLevelDmg, itemLevelCapacity;
    /// <summary>
    /// Current ammo, strength or health, measured against itemCapacity to decide whether refill
    /// controls appear and how much a refill may add.
    /// </summary>
    public int itemContents;
    public int itemCapacity;
    /// <summary>
    /// Buying a refill adds itemRefillQuantity units for itemRefillCost bones; a refill capped by
    /// capacity is priced in proportion.
    /// </summary>
    public int itemRefillQuantity;
    public int itemRefillCost;
    public SpriteText nameText;
    public SpriteText descriptionText;
    public SpriteText characterText;
    public SpriteText costText;
    public SpriteText dmgText;
    public SpriteText itemLevelText;
    public SpriteText itemUpgradeCostText;
    public SpriteText itemRefillCountText;
    public SpriteText itemRefillCostText;
    public PackedSprite costIcon;
    public PackedSprite statusOverlay;
    public SuperSprite thumbnail;
    public UIButton buyButton;
    public UIButton previewButton;
    public UIButton equipButton;
    public UIButton upgradeButton;
    public UIButton buyAmmoButton;
    public UIButton repairButton;
    public UIButton healButton;
    public UIButton expandButton;
    public UIButton closeButton;
    public UIProgressBar levelMeter;
    public UIButton screamButton;
    public string screamLink;
    /// <summary>
    /// costRoot is shown only while the item is unowned; upgradeRoot is shown only while it is
    /// owned and has upgrade costs.
    /// </summary>
    public Transform costRoot, upgradeRoot;
    public AudioClip buttonClick;
    AudioManager audioManager = null;
    MarketManager marketManager = null;
    GameManager gameManager = null;

    string namesRecord;
    /// <summary>
    /// Unity calls OnEnable before Start on the first activation, so the manager is fetched here
    /// rather than taken from the field that Start fills.
    /// </summary>
    void OnEnable()
    {
        gameManager = GameManager.Instance;
        if (gameManager != null)
        {
            // Input stays blocked while the panel is open; OnDisable clears the block, and
            // OnButtonPressed sets it again from the panel's active state.
            gameManager.blockInput = true;
        }
         
        OnEquipChanged();
    }
    void OnDisable()
    {
        if (gameManager != null)
        {
            gameManager.blockInput = false;
        }
    }
	/// <summary>
	/// Caches the singletons and wires the buttons; the ammo, repair and heal buttons share one
	/// handler that picks the item record by category, and the expand and close buttons both close
	/// the panel.
	/// </summary>
	void Start()
	{
		audioManager = AudioManager.Instance;
		marketManager = MarketManager.Instance;
		gameManager = GameManager.Instance;
		buyButton.SetValueChangedDelegate(OnBuyButton);
		equipButton.SetValueChangedDelegate(OnEquipButton);
		upgradeButton.SetValueChangedDelegate(OnUpgradeButton);
		buyAmmoButton.SetValueChangedDelegate(OnRefillButton);
		repairButton.SetValueChangedDelegate(OnRefillButton);
		healButton.SetValueChangedDelegate(OnRefillButton);
		expandButton.SetValueChangedDelegate(OnExpandButton);
		closeButton.SetValueChangedDelegate(OnExpandButton);
		screamButton.SetValueChangedDelegate(OnScreamButton);
		previewButton.SetValueChangedDelegate(OnPreviewButton);
	}
	/// <summary>
	/// Health of the equipped character is re-read from GameManager on every frame so the text and
	/// heal controls follow changes made outside the panel; heal is offered only while the
	/// character is owned and below a nonzero capacity.
	/// </summary>
	void Update()
	{
		if (marketManager.category == MarketManager.Category.CHARACTERS)
        {
			if (itemName == gameManager.characterName)
            {
                itemContents = gameManager.GetCharacterItem(itemName).itemContents;
                itemRefillCountText.Text = "气血: " + itemContents.ToString() + "/" + itemCapacity.ToString();
                itemRefillCostText.gameObject.SetActiveRecursively(gameManager.ItemOwned(itemName) && (itemContents < itemCapacity) && (itemCapacity > 0 ));
                healButton.gameObject.SetActiveRecursively(gameManager.ItemOwned(itemName) && (itemContents < itemCapacity) && (itemCapacity > 0));
            }
        }
	}
    /// <summary>
    /// BuyItem decides success; the list and this panel are refreshed only when it returns true, so
    /// a failed purchase leaves the display as it was.
    /// </summary>
    void OnBuyButton(IUIObject obj)
    {
        audioManager.PlaySnd(buttonClick);
        if( MarketManager.Instance.BuyItem(itemName, itemCurrency, itemCost) ){
            if( marketManager.category == MarketManager.Category.MELEE ){
                marketManager.scrollBoxMelee.BroadcastMessage("OnEquipChanged",
                    null, SendMessageOptions.DontRequireReceiver);
            } else if ( marketManager.category == MarketManager.Category.RANGED ){
                marketManager.scrollBoxRanged.BroadcastMessage("OnEquipChanged",
                    null, SendMessageOptions.DontRequireReceiver);
            } else if ( marketManager.category == MarketManager.Category.CHARACTERS ){
                marketManager.scrollBoxCharacters.BroadcastMessage("OnEquipChanged",
                    null, SendMessageOptions.DontRequireReceiver);
            }
            OnEquipChanged();
        }
    }
    void OnPreviewButton(IUIObject obj)
    {
        Debug.Log("preview");
    }
    /// <summary>
    /// Records the item as equipped for the current category; characters also set specialName. The
    /// closing redraw then shows the Equipped overlay and hides this button.
    /// </summary>
    void OnEquipButton(IUIObject obj)
    {
        audioManager.PlaySnd(buttonClick);
        if( marketManager.category == MarketManager.Category.MELEE ){
            gameManager.meleeName = itemName;
            marketManager.scrollBoxMelee.BroadcastMessage("OnEquipChanged",
                null, SendMessageOptions.DontRequireReceiver);
        } else if ( marketManager.category == MarketManager.Category.RANGED ){
            gameManager.rangedName = itemName;
            marketManager.scrollBoxRanged.BroadcastMessage("OnEquipChanged",
                null, SendMessageOptions.DontRequireReceiver);
        } else if ( marketManager.category == MarketManager.Category.CHARACTERS ){
            gameManager.characterName = itemName;
            gameManager.specialName = itemSpecialName;
            marketManager.scrollBoxCharacters.BroadcastMessage("OnEquipChanged",
                null, SendMessageOptions.DontRequireReceiver);
        }
        OnEquipChanged();
    }
    /// <summary>
    /// Contents are read from the GameManager record rather than the itemContents field, so the
    /// capacity cap uses the stored value.
    /// </summary>
    void OnRefillButton(IUIObject obj)
    {
        int quantity = itemRefillQuantity;
        int cost = itemRefillCost;
        int contents = 0;

        if( marketManager.category == MarketManager.Category.MELEE ){
            contents = gameManager.GetMeleeItem(itemName).itemContents;
        } else if ( marketManager.category == MarketManager.Category.RANGED ){
            contents = gameManager.GetRangedItem(itemName).itemContents;
        } else if ( marketManager.category == MarketManager.Category.CHARACTERS ){
            contents = gameManager.GetCharacterItem(itemName).itemContents;
        }

        audioManager.PlaySnd(buttonClick);

        // A refill is cut to fit the capacity and priced with rounding up. Example: 3 units for 10
        // bones with 2 needed gives 10/3*2 = 6.67, truncated to 6, and the next line adds 1 to
        // make 7.
        if (itemRefillQuantity + contents > itemCapacity) {
            quantity = itemCapacity - contents;
            cost = (int)((float)itemRefillCost / itemRefillQuantity * quantity);
            cost += (cost < (float)itemRefillCost / itemRefillQuantity * quantity) ? 1 : 0;
        }
        // The price is checked after the cap. On success the same quantity is added to the panel
        // field and the GameManager record, and the bones are deducted. Otherwise a popup opens,
        // and its handler unsubscribes itself when pressed.
        if (gameManager.bonesCount >= cost)
        {
            itemContents += quantity;
            gameManager.bonesCount -= cost;
            if( marketManager.category == MarketManager.Category.MELEE ){
                gameManager.GetMeleeItem(itemName).itemContents += quantity;
                marketManager.scrollBoxMelee.BroadcastMessage("OnEquipChanged",
                    null, SendMessageOptions.DontRequireReceiver);
            } else if ( marketManager.category == MarketManager.Category.RANGED ){
                gameManager.GetRangedItem(itemName).itemContents += quantity;
                marketManager.scrollBoxRanged.BroadcastMessage("OnEquipChanged",
                    null, SendMessageOptions.DontRequireReceiver);
            } else if ( marketManager.category == MarketManager.Category.CHARACTERS ){
                gameManager.GetCharacterItem(itemName).itemContents += quantity;
                marketManager.scrollBoxCharacters.BroadcastMessage("OnEquipChanged",
                    null, SendMessageOptions.DontRequireReceiver);
            }
            OnEquipChanged();
        }
        else
        {
            PopupPanel.Instance.DoPopup(PopupData.PopupForm.INSUFFICENT_BONES);
            PopupPanel.Instance.OnButtonPressed += new PopupPanel.ButtonPressedHandler(OnButtonPressed);
        }
    }
    /// <summary>
    /// The price is itemUpgradeCost at the current level. If bones are short, a popup opens;
    /// otherwise the upgrade applies only below itemLevelMax, and the level is raised and stored.
    /// Example: with costs for levels 0 to 2, upgrading from level 1 pays itemUpgradeCost[1] and
    /// reaches level 2, shown as "level 3".
    /// </summary>
    void OnUpgradeButton(IUIObject obj)
    {
        audioManager.PlaySnd(buttonClick);
        if (gameManager.bonesCount < itemUpgradeCost[itemLevel])
        {
            PopupPanel.Instance.DoPopup(PopupData.PopupForm.INSUFFICENT_BONES);
            PopupPanel.Instance.OnButtonPressed += new PopupPanel.ButtonPressedHandler(OnButtonPressed);
        }
        else if (itemLevel < itemLevelMax && gameManager.bonesCount >= itemUpgradeCost[itemLevel])
        {
            int cost = itemUpgradeCost[itemLevel];
            gameManager.bonesCount -= cost;
            itemLevel++;
            if( marketManager.category == MarketManager.Category.MELEE ){
                gameManager.GetMeleeItem(itemName).itemLevel = itemLevel;
                marketManager.scrollBoxMelee.BroadcastMessage("OnEquipChanged",
                    null, SendMessageOptions.DontRequireReceiver);
            } else if ( marketManager.category == MarketManager.Category.RANGED ){
                gameManager.GetRangedItem(itemName).itemLevel = itemLevel;
                marketManager.scrollBoxRanged.BroadcastMessage("OnEquipChanged",
                    null, SendMessageOptions.DontRequireReceiver);
            } else if ( marketManager.category == MarketManager.Category.CHARACTERS ){
                gameManager.GetCharacterItem(itemName).itemLevel = itemLevel;
                // Characters also take their new capacity from itemLevelCapacity at the raised
                // level and store it on the record.
                itemCapacity = itemLevelCapacity[itemLevel];
                gameManager.GetCharacterItem(itemName).itemCapacity = itemCapacity;
                marketManager.scrollBoxCharacters.BroadcastMessage("OnEquipChanged",
                    null, SendMessageOptions.DontRequireReceiver);
            }
            OnEquipChanged();
        }
    }
    /// <summary>
    /// Unsubscribes before closing so the next popup does not call this handler twice; input stays
    /// blocked only if this panel is still active.
    /// </summary>
    void OnButtonPressed(PopupPanel.PRESSED value)
    {
        PopupPanel.Instance.OnButtonPressed -= new PopupPanel.ButtonPressedHandler(OnButtonPressed);
        PopupPanel.Instance.Close();
        gameManager.blockInput = gameObject.active;
    }
    /// <summary>
    /// Shared by the expand and close buttons. Deactivating the panel triggers OnDisable, which
    /// releases input, and restore then resets any equipped name left by a preview.
    /// </summary>
    void OnExpandButton(IUIObject obj)
    {
        Debug.Log("Close Button");
        audioManager.PlaySnd(buttonClick);
        gameObject.SetActiveRecursively(false);
        restore();
    }
    /// <summary>
    /// Acts only when OnEquipChanged has set ifshow. It clears the flag and, if the viewed item is
    /// not owned, sets the category's equipped name to a fixed default before redrawing that list.
    /// </summary>
    public void restore()
    {
        if (GameManager.ifshow == true)
        {
            GameManager.ifshow = false;
            if (marketManager.category == MarketManager.Category.MELEE)
            {
                if (!gameManager.ItemOwned(itemName))
                    gameManager.meleeName = "tire iron";
                marketManager.scrollBoxMelee.BroadcastMessage("OnEquipChanged",
                  null, SendMessageOptions.DontRequireReceiver);
            }
            else if (marketManager.category == MarketManager.Category.RANGED)
            {
                if (!gameManager.ItemOwned(itemName))
                    gameManager.rangedName = "pistol";
                marketManager.scrollBoxRanged.BroadcastMessage("OnEquipChanged",
                    null, SendMessageOptions.DontRequireReceiver);
            }
            else if (marketManager.category == MarketManager.Category.CHARACTERS)
            {
                if (!gameManager.ItemOwned(itemName))
                    gameManager.characterName = "max";
                marketManager.scrollBoxCharacters.BroadcastMessage("OnEquipChanged",
                  null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    void OnScreamButton(IUIObject obj)
    {
    }
    /// <summary>
    /// Redraws the whole panel from the fields and GameManager. Without a GameManager or with an
    /// empty itemName it returns before touching any widget.
    /// </summary>
    void OnEquipChanged()
    {
		gameManager = GameManager.Instance;
        if (gameManager == null || itemName == string.Empty) { return; }
		marketManager = MarketManager.Instance;
        thumbnail.PlayAnim(itemAnimName);

        // For categories other than melee, ranged and characters, owned stays false and
        // assignedName stays empty, so those items show buy controls.
        bool owned = false;
        string assignedName = string.Empty;
        screamButton.gameObject.SetActiveRecursively(false);

        if (marketManager.category == MarketManager.Category.MELEE)
        {
            owned = gameManager.ItemOwned(itemName);
            assignedName = gameManager.meleeName;
            descriptionText.gameObject.SetActiveRecursively(true);
            characterText.gameObject.SetActiveRecursively(false);
            descriptionText.Text = itemDescription;
        }
        else if (marketManager.category == MarketManager.Category.RANGED)
        {
            owned = gameManager.ItemOwned(itemName);
            assignedName = gameManager.rangedName;
            descriptionText.gameObject.SetActiveRecursively(true);
            characterText.gameObject.SetActiveRecursively(false);
            descriptionText.Text = itemDescription;
        }
        else if (marketManager.category == MarketManager.Category.CHARACTERS)
        {
            owned = gameManager.ItemOwned(itemName);
            assignedName = gameManager.characterName;
            descriptionText.gameObject.SetActiveRecursively(true);
            characterText.gameObject.SetActiveRecursively(false);
            descriptionText.Text = itemDescription;
        }
        else if (marketManager.category == MarketManager.Category.BONES)
        {
            descriptionText.gameObject.SetActiveRecursively(false);
            characterText.gameObject.SetActiveRecursively(true);
            characterText.Text = itemDescription;
        }
        // Maps itemName to the displayed name; a name not listed here leaves nameText as it was.
        switch (itemName)
        {
            case "max": nameText.Text = "马克斯"; break;
            case "ghostface": nameText.Text = "鬼面僵尸"; break;
            case "shelly": nameText.Text = "夏 莉"; break;
            case "hanzo": nameText.Text = "半藏鬼"; break;
            case "matt": nameText.Text = "马 特"; break;
            case "volkar": nameText.Text = "沃尔卡"; break;
            case "gunther": nameText.Text = "昆 特"; break;
            case "sam": nameText.Text = "萨 姆"; break;
            case "niklas": nameText.Text = "尼古拉斯"; break;
            case "edgar": nameText.Text = "安哥拉"; break;
            case "devil max": nameText.Text = "魔鬼马克斯"; break;
            case "pistol": nameText.Text = "手 枪"; break;
            case "bolter": nameText.Text = "突突枪"; break;
            case "shotgun": nameText.Text = "散弹枪"; break;
            case "double barrel shotgun": nameText.Text = "双管猎枪"; break;
            case "rocket launcher": nameText.Text = "火箭弹"; break;
            case "gatling gun": nameText.Text = "加特林机枪"; break;
            case "stake gun": nameText.Text = "爆X枪"; break;
            case "laser gatling gun": nameText.Text = "加特林雷射枪"; break;
            case "lightning gun": nameText.Text = "闪电枪"; break;
            case "scorcher": nameText.Text = "灼烧枪"; break;
            case "tire iron": nameText.Text = "扳 手"; break;
            case "baseball bat": nameText.Text = "baseball bat"; break;
            case "shovel": nameText.Text = "铲 子"; break;
            case "femur bone": nameText.Text = "股 骨"; break;
            case "wood plank": nameText.Text = "木 板"; break;
            case "hammer": nameText.Text = "木 槌"; break;
            case "spiked mace": nameText.Text = "钉 锤"; break;
            case "rogues mace": nameText.Text = "盗贼锏"; break;
            case "1000 骨头": nameText.Text = "1000 骨头"; break;
            case "3000 骨头": nameText.Text = "3000 骨头"; break;
            case "6000 骨头": nameText.Text = "6000 骨头"; break;
        }
        // Any currency other than BONES or SKULLS shows the money icon.
        if (itemCurrency == CURRENCY.BONES)
            costIcon.PlayAnim("bones");
        else if (itemCurrency == CURRENCY.SKULLS)
            costIcon.PlayAnim("skulls");
        else costIcon.PlayAnim("money");
        // The three bone packs show fixed prices in place of itemCost; other money items show
        // itemCost.
        if (itemCurrency == CURRENCY.MONEY) {
            if(itemName == "1000 骨头") {
                costText.Text = Color.green + "3  元";
            }
            else if (itemName == "3000 骨头") {
                costText.Text = Color.green + "6  元";
            }
            else if (itemName == "6000 骨头") {
                costText.Text = Color.green + "9  元";
            }
            else costText.Text = Color.green + itemCost.ToString() + " 元";
        }
        else if (marketManager.category == MarketManager.Category.CHARACTERS)
        {
            costText.Text = Color.green + itemCost.ToString();
        }
        else costText.Text = itemCost.ToString();

        // The damage text is shown only when per-level damage exists, and it reads the entry at
        // the current level.
        dmgText.gameObject.SetActiveRecursively(itemLevelDmg != null);
        if (itemLevelDmg != null)
            dmgText.Text = "伤害: " + itemLevelDmg[itemLevel].ToString();
        itemRefillCountText.gameObject.SetActiveRecursively(false);
        if (marketManager.category == MarketManager.Category.RANGED)
        {
            itemRefillCountText.gameObject.SetActiveRecursively(true);
            itemRefillCountText.Text = "弹药: " + itemContents.ToString() + "/" + itemCapacity.ToString();
        }
        else if (marketManager.category == MarketManager.Category.MELEE)
        {
            itemRefillCountText.gameObject.SetActiveRecursively(true);
            // Strength is an integer percentage: 35 of 40 gives 3500 / 40 = 87, since integer
            // division truncates.
            itemRefillCountText.Text = "力量: " + (100 * itemContents / itemCapacity).ToString() + "%";
        }
        else if (marketManager.category == MarketManager.Category.CHARACTERS)
        {
            itemRefillCountText.gameObject.SetActiveRecursively(true);
            itemRefillCountText.Text = "生命值: " + itemContents.ToString() + "/" + itemCapacity.ToString();
        }
        itemRefillCostText.gameObject.SetActiveRecursively((itemRefillCost > 0));
        if (marketManager.category == MarketManager.Category.RANGED)
        {
            itemRefillCostText.Text = itemRefillQuantity.ToString() + "弹药 = " + itemRefillCost.ToString() + "骨头";
        }
        else if (marketManager.category == MarketManager.Category.MELEE)
        {
            // The refill amount is shown as a truncated share of capacity: 10 of 40 gives 25%.
            itemRefillCostText.Text = (itemRefillQuantity * 100 / itemCapacity).ToString() + "% = " + itemRefillCost.ToString() + " 骨头";
        }
        else if (marketManager.category == MarketManager.Category.CHARACTERS)
        {
            itemRefillCostText.Text = itemRefillQuantity.ToString() + " 生命值 = " + itemRefillCost.ToString() + "骨头";
        }

        // itemLevelMax is derived here on every redraw, so the upgrade handler's limit depends on
        // this method having run.
        if (itemUpgradeCost != null)
            itemLevelMax = itemUpgradeCost.Length - 1;
        else
            itemLevelMax = 0;

        levelMeter.gameObject.SetActiveRecursively((itemLevelMax > 0));
        // Fill fraction with 1-based levels: level 1 of max 2 gives (1+1)/(2+1) = 0.67, and the
        // maximum level gives 1.
        levelMeter.Value = ((float)itemLevel + 1) / ((float)itemLevelMax + 1);

        // The level text stays hidden at the base level; it is shown 1-based, so level 1 reads
        // "level 2".
        itemLevelText.gameObject.SetActiveRecursively((itemLevel > 0));
        itemLevelText.Text = "level " + (itemLevel + 1).ToString();

        itemUpgradeCostText.gameObject.SetActiveRecursively(itemUpgradeCost != null);
        // At the maximum level the text says so; below it, the text shows the next 1-based level
        // (itemLevel + 2) and its cost.
        if (itemLevel == itemLevelMax)
            itemUpgradeCostText.Text = "已升级为最高等级";
        else if (itemUpgradeCost != null)
            itemUpgradeCostText.Text = "¹等级" + (itemLevel + 2).ToString() + " = " + itemUpgradeCost[itemLevel].ToString() + " 骨头";

        // Purchase controls appear for unowned items and equip, upgrade and refill controls for
        // owned ones. Each refill button also needs its own category and contents below a nonzero
        // capacity.
        buyButton.gameObject.SetActiveRecursively(!owned);
    	costRoot.gameObject.SetActiveRecursively(!owned);
        equipButton.gameObject.SetActiveRecursively(owned);
        upgradeRoot.gameObject.SetActiveRecursively(owned && itemUpgradeCost != null && !(itemLevel > itemLevelMax));
        upgradeButton.gameObject.SetActiveRecursively(owned && (itemLevel < itemLevelMax) && (itemUpgradeCost != null));
        // Replaces the visibility set earlier from itemRefillCost alone; the refill price shows
        // only when a refill is possible.
        itemRefillCostText.gameObject.SetActiveRecursively( (owned && (itemContents < itemCapacity) && itemCapacity > 0) );
        repairButton.gameObject.SetActiveRecursively( (owned && (itemContents < itemCapacity) && (itemCapacity > 0) && (marketManager.category == MarketManager.Category.MELEE) ) );
        buyAmmoButton.gameObject.SetActiveRecursively( (owned && (itemContents < itemCapacity) && itemCapacity > 0 && (marketManager.category == MarketManager.Category.RANGED) ) );
        healButton.gameObject.SetActiveRecursively( (owned && (itemContents < itemCapacity) && (itemCapacity > 0) && (marketManager.category == MarketManager.Category.CHARACTERS) ) );
        statusOverlay.gameObject.SetActiveRecursively(owned);
        Debug.Log("zhe li da kai ");
        // The Equipped overlay appears when the category's assigned name matches this item and
        // hides the equip button; otherwise the item shows as Owned with the equip button visible.
        if (owned)
        {
            if (assignedName == itemName)
            {
                statusOverlay.PlayAnim("Equipped");
                equipButton.gameObject.SetActiveRecursively(false);
            }
            else
            {
                statusOverlay.PlayAnim("Owned");
                equipButton.gameObject.SetActiveRecursively(true);
            }
        }
        else
        {
            // For an unowned melee, ranged or character item, this assigns the item as the
            // category's equipped name and sets ifshow. The flag stops later redraws from
            // repeating this until restore clears it and resets the name.
            if (!GameManager.ifshow && marketManager.category != MarketManager.Category.MAP && marketManager.category != MarketManager.Category.BONES)
            {
                GameManager.ifshow = true;
                if (marketManager.category == MarketManager.Category.MELEE)
                {
                    gameManager.meleeName = itemName;
                    marketManager.scrollBoxMelee.BroadcastMessage("OnEquipChanged",
                      null, SendMessageOptions.DontRequireReceiver);
                }
                else if (marketManager.category == MarketManager.Category.RANGED)
                {
                    gameManager.rangedName = itemName;
                    marketManager.scrollBoxRanged.BroadcastMessage("OnEquipChanged",
                        null, SendMessageOptions.DontRequireReceiver);
                }
                else if (marketManager.category == MarketManager.Category.CHARACTERS)
                {
                    gameManager.characterName = itemName;
                    marketManager.scrollBoxCharacters.BroadcastMessage("OnEquipChanged",
                      null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

}
