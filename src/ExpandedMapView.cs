/*
 * Detail panel for one map. Code sets its fields and then activates it. OnEnable fills in the
 * texts, the boss or zone view and the level buttons, and writes the selection into GameManager.
 * The play button loads that map's scene. Input is blocked in GameManager while the panel is
 * enabled and released in OnDisable.
 */
using UnityEngine;

public class ExpandedMapView : MonoBehaviour {
	public string itemName;
	public string itemAnimName;
	public string itemTitle;
	public string itemDescription;
	public string itemBonusDescription;
	public int itemLevel = 0;
	public int itemIndex = 0;
	public bool itemOwned = false;
	private int itemLevelSelected = 0;
	public SpriteText nameText;
	public SpriteText descriptionText;
	public SpriteText hordeStatsText;
	public SpriteText marketBonusText;
	public SpriteText marketBonusDsecriptionText;
	public PackedSprite thumbnail;
	public PackedSprite bossImage;
	public UIButton playButton;
	public UIButton expandButton;
	public UIButton closeButton;
	public GameObject zone;
	public GameObject boss;
	public UIRadioBtn[] zoneLevels;
	public AudioClip buttonClick;
	
	AudioManager audioManager;
	
	void OnEnable( ) {
		if (GameManager.Instance == null) {
			return;
		}
		
		GameManager.Instance.blockInput = true;

		// An itemLevel of 0 means boss mode, and only the boss group is shown; any positive level
		// shows the zone group instead.
		zone.SetActiveRecursively(itemLevel > 0);
		boss.SetActiveRecursively(itemLevel == 0);

		if (itemName != string.Empty) {
			thumbnail.PlayAnim( itemAnimName );
			// 如果为boss模式
			if (itemLevel == 0) {
				playButton.Text ="战boss";
				if (itemOwned) {
					bossImage.PlayAnim( itemName + "_unlocked" );
					marketBonusDsecriptionText.gameObject.SetActiveRecursively(false);
					marketBonusText.Text = "defeated";
				} else {
					bossImage.PlayAnim( itemName );
					marketBonusDsecriptionText.gameObject.SetActiveRecursively(true);
					marketBonusDsecriptionText.Text = itemBonusDescription;
					marketBonusText.Text = "market bonus";
				}
			} else if (itemLevel > 0 && itemLevel <= 21) {
					playButton.Text = "开打";
			} else {
					playButton.Text = "进入";
			}
		}
		// Clamps the level to 1..20: itemLevel 0 gives 1, 7 gives 7, and 25 gives 20.
		itemLevelSelected = Mathf.Min(20, Mathf.Max(1, itemLevel));
		GameManager.Instance.missionNumberSelected = itemLevelSelected;
		GameManager.Instance.mapItemSelected = itemIndex;

			nameText.Text = itemTitle;
			descriptionText.Text = itemDescription;
			// Shows levels cleared as itemLevel - 1: itemLevel 5 gives "04/20", and boss mode's 0
			// gives "-01/20".
			hordeStatsText.Text = string.Format("{0:00}/20", itemLevel - 1);
		// 如果为正常游戏模式
		if (itemLevel != 0) {
			// Buttons 1 through itemLevel are enabled and button number itemLevel is selected. If
			// itemLevel exceeds the array length, no button is selected.
			for (int i = 0; i < zoneLevels.Length; i++) {
				if (i + 1 <= itemLevel) {
					zoneLevels[i].controlIsEnabled = true;
				} else {
					zoneLevels[i].controlIsEnabled = false;
				}
				if (i + 1 == itemLevel) {
					zoneLevels[i].Value = true;
				}
			}
		}
	}
	
	void OnDisable() {
		if (GameManager.Instance != null) {
			GameManager.Instance.blockInput = false;
		}
	}
	
	void Start( ) {

		audioManager = AudioManager.Instance;
		
		playButton.SetValueChangedDelegate(OnPlayButton);
		expandButton.SetValueChangedDelegate(OnExpandButton);
		// The close button shares OnExpandButton, which only deactivates the panel and so triggers
		// OnDisable.
		closeButton.SetValueChangedDelegate(OnExpandButton);
		foreach (UIRadioBtn radioBtn in zoneLevels) {
			radioBtn.SetValueChangedDelegate(OnLevelButton);
		}
	}
	
	void OnPlayButton(IUIObject obj) {
		if (!GameManager.Instance.startedGameplay) {
			GameManager.Instance.startedGameplay = true;
		}
		audioManager.PlaySnd(buttonClick);
		MarketManager.Instance.LoadLevel( GameManager.Instance.mapItems[itemIndex].itemSceneName );
	}
	
	void OnExpandButton(IUIObject obj) {
		audioManager.PlaySnd(buttonClick);
		gameObject.SetActiveRecursively(false);
	}
	
	void OnLevelButton(IUIObject obj) {
		audioManager.PlaySnd(buttonClick);
		// The radio button's label must be an integer, or int.Parse throws.
		itemLevelSelected = int.Parse(obj.gameObject.GetComponent<UIRadioBtn>().text);
		GameManager.Instance.missionNumberSelected = itemLevelSelected;
		GameManager.Instance.mapItemSelected = itemIndex;
	}
}
