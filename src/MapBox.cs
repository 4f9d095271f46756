/*
 * Draws one map entry in the market list. When unlocked, it copies its data into the shared
 * ExpandedMapView and opens it; when locked, it shows a popup whose right button buys the zone for
 * 800 bones. OnEquipChanged re-reads the lock and ownership from GameManager, so a broadcast
 * refresh can unlock an entry.
 */
using UnityEngine;

public class MapBox : MonoBehaviour
{
    public bool itemUnlocked;
    public bool itemOwned;
    public string itemName;
    public string itemAnimName;
    public string itemTitle, itemDescription, itemBonusDescription;
    public int itemLevel;
    public int itemIndex;

    public SpriteText nameText;
    public PackedSprite thumbnail;
    public PackedSprite itemLock;
    public UIButton expandButton;
    public AudioClip buttonClick;
    AudioManager audioManager = null;
    ExpandedMapView expandedView = null;

    void Start()
    {
        audioManager = AudioManager.Instance;
        expandedView = MarketManager.Instance._expandedMapView;
        // The lowercased name is what is displayed, copied into the expanded view and used to buy
        // the zone.
        itemName = itemName.ToLower();
        nameText.Text = itemName;
        if (itemUnlocked )
        {
            itemLock.gameObject.SetActiveRecursively(false);
            expandButton.SetValueChangedDelegate(OnExpandButton);
        }
        else
            expandButton.SetValueChangedDelegate(OnLockedButton);
        thumbnail.PlayAnim(itemAnimName);
    }
    void OnLockedButton(IUIObject obj)
    {
        PopupPanel.Instance.DoPopup(PopupData.PopupForm.ZONE_LOCKED);
        PopupPanel.Instance.OnButtonPressed += new PopupPanel.ButtonPressedHandler(OnButtonPressed);
    }
    void OnButtonPressed(PopupPanel.PRESSED value)
    {
        PopupPanel.Instance.OnButtonPressed -= new PopupPanel.ButtonPressedHandler(OnButtonPressed);
        PopupPanel.Instance.Close();
        // Only the right button buys; a successful purchase is reported to GameManager through
        // purchaseSucceeded.
        if (value == PopupPanel.PRESSED.RIGHT)
        {
            if (MarketManager.Instance.BuyItem(itemName, CURRENCY.BONES, 800))
            {
                GameManager.Instance.purchaseSucceeded(itemName);
            }
        }
    }
    void OnExpandButton(IUIObject obj)
    {
        // Does nothing while the expanded view is open, so its fields are not overwritten by
        // another entry.
        if( expandedView.gameObject.active ) return;
        audioManager.PlaySnd(buttonClick);
        expandedView.itemName = itemName;
        expandedView.itemAnimName = itemAnimName;
        expandedView.itemTitle = itemTitle;
        expandedView.itemDescription = itemDescription;
        expandedView.itemBonusDescription = itemBonusDescription;
        expandedView.itemLevel = itemLevel;
        expandedView.itemIndex = itemIndex;
        expandedView.itemOwned = itemOwned;
        expandedView.gameObject.SetActiveRecursively(true);
    }
    /// <summary>
    /// Ownership is read through itemIndex into mapItems. This can only unlock an entry, because a
    /// false result leaves the lock and locked handler in place.
    /// </summary>
    void OnEquipChanged() {
        itemUnlocked = GameManager.Instance.ItemUnlocked(itemName);
        itemOwned = GameManager.Instance.mapItems[itemIndex].itemOwned;
        if (itemUnlocked)
        {
            itemLock.gameObject.SetActiveRecursively(false);
            expandButton.SetValueChangedDelegate(OnExpandButton);
        }
    }
}
