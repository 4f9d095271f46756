using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Cat = MarketManager.Category;

public class MarketTests {
	GameManager gm; MarketManager mm; PopupPanel pp; ExpandedView ev; ExpandedMapView mv;
	CharacterBox max, shelly; BoneBox bones; MapBox zoneA, zoneB, boss;

	static int[] A(params int[] v) { return v; }

	// a component on its own object, its EZ GUI controls, roots and sounds made as the scene holds them
	static T Add<T>(string name, Transform parent) where T : Component {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		T c = g.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields()) {
			System.Type t = f.FieldType;
			// value-type fields box to non-null, so only unset reference fields pass here, and
			// anything already set is kept
			if (f.GetValue(c) != null) continue;
			if (t == typeof(AudioClip)) f.SetValue(c, new AudioClip(0.1f));
			else if (!t.IsArray && (t.Assembly == typeof(UIButton).Assembly || t == typeof(Transform) || t == typeof(GameObject))) {
				// arrays stay null; each other EZ GUI, Transform or GameObject field gets its own
				// child object named after the field
				GameObject part = new GameObject(f.Name);
				part.transform.parent = g.transform;
				f.SetValue(c, t == typeof(GameObject) ? part : t == typeof(Transform) ? part.transform : part.AddComponent(t));
			}
		}
		return c;
	}

	// inspector values taken from a catalogue item (same field names), as a box or the detail view holds them
	static T Copy<T>(object item, T to) {
		// fields are matched by name only, so one of the same name but another type makes SetValue
		// throw ArgumentException; fields T lacks are skipped
		foreach (FieldInfo f in item.GetType().GetFields()) {
			FieldInfo t = typeof(T).GetField(f.Name);
			if (t != null) t.SetValue(to, f.GetValue(item));
		}
		return to;
	}

	// the persistent GameManager with its catalogues
	void BuildGameManager() {
		EngineHost.BuildScene(() => {
			gm = new GameObject("GameManager").AddComponent<GameManager>();
			// every price check below subtracts from these 1000 bones
			gm.bonesCount = 1000;
			// max is owned and equipped, and his upgrade costs 300 at level 0 and lifts capacity
			// to 150; the devil max damage of 99 is what retriveDevilMax gives the special weapon
			gm.characterItems = new[] {
				new CharacterItem { itemName = "max", nameCN = "马克斯", itemOwned = true, itemContents = 80, itemCapacity = 100, itemLevelDmg = A(10, 20), itemLevelCapacity = A(100, 150), itemUpgradeCost = A(300, 0), itemRefillQuantity = 50, itemRefillCost = 40, itemSpecialName = "chainsaw" },
				new CharacterItem { itemName = "shelly", nameCN = "夏 莉", itemCurrency = CURRENCY.BONES, itemCost = 500, itemContents = 120, itemCapacity = 120, itemLevelDmg = A(15), itemSpecialName = "katana" },
				new CharacterItem { itemName = "devil max", itemLevelDmg = A(99) } };
			gm.meleeItems = new[] {
				new MeleeItem { itemName = "tire iron", itemOwned = true, itemContents = 50, itemCapacity = 100, itemLevelDmg = A(5), itemUpgradeCost = A(0), itemRefillQuantity = 30, itemRefillCost = 20 },
				new MeleeItem { itemName = "shovel", itemCurrency = CURRENCY.BONES, itemCost = 200, itemCapacity = 100, itemLevelDmg = A(8), itemUpgradeCost = A(0) } };
			gm.rangedItems = new[] {
				new RangedItem { itemName = "pistol", itemOwned = true, itemContents = 10, itemCapacity = 30, itemLevelDmg = A(3), itemUpgradeCost = A(0), itemRefillQuantity = 10, itemRefillCost = 5 },
				new RangedItem { itemName = "shotgun", itemCurrency = CURRENCY.BONES, itemCost = 300, itemCapacity = 8, itemLevelDmg = A(6), itemUpgradeCost = A(0) } };
			gm.mapItems = new[] {
				new MapItem { itemName = "zone a", itemLevel = 2, itemSceneName = "zoneA" },
				new MapItem { itemName = "zone b", itemUnlocked = false, itemLevel = 1, itemSceneName = "zoneB" },
				new MapItem { itemName = "niklas", itemLevel = 0, itemSceneName = "boss", itemsUnlocked = new[] { "zone b" } } };
			gm.boneItems = new[] { new BoneItem { itemName = "1000 骨头", itemBoneQuantity = 1000, itemSkullQuantity = 2, itemDescription = "骨头" } };
			gm.packItems = new[] { new PackItem { itemName = "starter", itemBoneQuantity = 50, itemSkullQuantity = 1, itemsUnlocked = new[] { "zone b" }, itemsOwned = new[] { "shotgun" } } };
		});
	}

	// the market scene as designed: the boxes' inspector values are the catalogue's first ones
	void BuildMarket() {
		mm = Add<MarketManager>("Market", null);
		// five tabs, indexed by Cat
		mm.tabButtons = Enumerable.Range(0, 5).Select(i => Add<UIButton>("tab", mm.transform)).ToArray();
		pp = Add<PopupPanel>("Popup", null);
		ev = mm._expandedView = Add<ExpandedView>("ExpandedView", mm.transform);
		mv = mm._expandedMapView = Add<ExpandedMapView>("ExpandedMapView", mm.transform);
		mv.zoneLevels = new[] { "1", "2", "3" }.Select(s => { UIRadioBtn r = Add<UIRadioBtn>("level", mv.transform); r.text = s; return r; }).ToArray();
		max = Copy(gm.characterItems[0], Add<CharacterBox>("max", mm.scrollBoxCharacters.transform));
		shelly = Copy(gm.characterItems[1], Add<CharacterBox>("shelly", mm.scrollBoxCharacters.transform));
		bones = Copy(gm.boneItems[0], Add<BoneBox>("bones", mm.scrollBoxBones.transform));
		// zone A at level 2 enables two of the three level buttons, while zone B starts locked
		zoneA = Map("Zone A", 0, true, 2);
		zoneB = Map("Zone B", 1, false, 1);
		boss = Map("Niklas", 2, true, 0);
		boss.itemBonusDescription = "bonus";
		// the detail views start hidden until a tap or Open shows them
		ev.gameObject.SetActiveRecursively(false);
		mv.gameObject.SetActiveRecursively(false);
	}

	MapBox Map(string name, int index, bool unlocked, int level) {
		MapBox box = Add<MapBox>(name, mm.scrollBoxMap.transform);
		box.itemName = box.itemTitle = name;
		box.itemIndex = index;
		box.itemUnlocked = unlocked;
		box.itemLevel = level;
		return box;
	}

	void Market(Cat category) {
		EngineHost.Reset();
		// a static flag that outlives the scene, reset so the try-on check starts from false
		GameManager.ifshow = false;
		BuildGameManager();
		EngineHost.BuildScene(BuildMarket);
		EngineHost.Step();
		Tab(category);
	}

	void Tab(Cat category) {
		// Category values index the tab buttons, so their order must match
		mm.tabButtons[(int)category].Tap();
		EngineHost.Step();
	}

	// the detail view opened on a catalogue item, as the category's box opens it
	void Open(object item) {
		Copy(item, ev).gameObject.SetActiveRecursively(true);
		EngineHost.Step();
	}

	[Fact]
	public void CharacterBox_ShowsItem_BuysWithBonesOrFailsShort_Equips_HpFollowsContents() {
		Market(Cat.CHARACTERS);
		Assert.Equal("夏 莉", shelly.nameText.Text);
		Assert.Equal("500", shelly.costText.Text);
		Assert.Equal("bones", shelly.costIcon.AnimName);
		Assert.Equal("伤害:15", shelly.dmgText.Text);
		Assert.False(shelly.equipButton.gameObject.active);
		Assert.Equal("Equipped", max.statusOverlay.AnimName);

		// 400 is short of the 500 price, so there is no purchase, the bones are unchanged and a
		// popup shows
		gm.bonesCount = 400;
		shelly.buyButton.Tap();
		Assert.False(gm.ItemOwned("shelly"));
		Assert.Equal(400, gm.bonesCount);
		Assert.True(pp.gameObject.active);
		Assert.Equal(PopupData.forms[(int)PopupData.PopupForm.INSUFFICENT_BONES][0], pp.messageText.Text);
		pp.leftButton.Tap();
		Assert.False(pp.gameObject.active);

		// 600 - 500 leaves 100
		gm.bonesCount = 600;
		shelly.buyButton.Tap();
		Assert.True(gm.ItemOwned("shelly"));
		Assert.Equal(100, gm.bonesCount);
		Assert.False(shelly.buyButton.gameObject.active);
		Assert.Equal("Owned", shelly.statusOverlay.AnimName);

		shelly.equipButton.Tap();
		Assert.Equal("shelly", gm.characterName);
		Assert.Equal("katana", gm.specialName);
		Assert.Equal("Equipped", shelly.statusOverlay.AnimName);
		Assert.Equal("Owned", max.statusOverlay.AnimName);

		// a change of contents in the catalogue reaches the hp text after one step
		gm.GetCharacterItem("shelly").itemContents = 42;
		EngineHost.Step();
		Assert.Equal("生命值: 42/120", shelly.hpText.Text);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void BoneBox_TabShowsIt_MoneyPrice_BillingAnswersUnpaid_ExpandShowsQuantities() {
		Market(Cat.BONES);
		Assert.Equal(Cat.BONES, mm.category);
		Assert.True(mm.scrollBoxBones.active);
		Assert.False(mm.scrollBoxCharacters.active);
		// a money price in yuan, shown green
		Assert.Equal(Color.green + "    3 元", bones.costText.Text);

		// with billing not paid, the bones stay at 1000
		bones.buyButton.Tap();
		EngineHost.Step();
		Assert.Equal(1000, gm.bonesCount);

		bones.expandButton.Tap();
		Assert.True(ev.gameObject.active);
		Assert.Equal(1000, ev.itemContents);
		Assert.Equal(2, ev.itemCapacity);
		Assert.Equal("骨头", ev.characterText.Text);
		Assert.Equal("money", ev.costIcon.AnimName);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void PaidStorePurchase_GrantsBonePack_PackGrantsItsBonesSkullsAndItems() {
		Market(Cat.BONES);
		// a static flag, reset in finally so a failed tap cannot leave later tests paid
		Prime31.Billing.paid = true;
		try { bones.buyButton.Tap(); } finally { Prime31.Billing.paid = false; }
		// the bone pack gives 1000 + 1000 bones and 0 + 2 skulls, and the starter pack adds 50 and
		// 1 more, for 2050 and 3
		Assert.Equal(2000, gm.bonesCount);
		Assert.Equal(2, gm.skullsCount);

		gm.purchaseSucceeded("starter");
		Assert.Equal(2050, gm.bonesCount);
		Assert.Equal(3, gm.skullsCount);
		Assert.True(gm.ItemOwned("shotgun"));
		Assert.True(gm.ItemUnlocked("zone b"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void BuyItem_FreeGrants_SkullsPayOrShowPopup_MoneyGrantsNothing() {
		Market(Cat.CHARACTERS);
		// FREE grants the shovel without taking the 200
		Assert.True(mm.BuyItem("shovel", CURRENCY.FREE, 200));
		Assert.True(gm.ItemOwned("shovel"));
		Assert.Equal(1000, gm.bonesCount);

		// 0 skulls is short of 3, so the buy is refused with a popup; with 5 it pays and leaves 2
		Assert.False(mm.BuyItem("shotgun", CURRENCY.SKULLS, 3));
		Assert.True(pp.gameObject.active);
		Assert.False(gm.ItemOwned("shotgun"));
		gm.skullsCount = 5;
		Assert.True(mm.BuyItem("shotgun", CURRENCY.SKULLS, 3));
		Assert.Equal(2, gm.skullsCount);

		// MONEY grants nothing here
		Assert.False(mm.BuyItem("shelly", CURRENCY.MONEY, 6));
		Assert.False(gm.ItemOwned("shelly"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void MapBox_LockedZoneAsksThroughPopup_UnlocksFor800Bones_ThenOpensMapView() {
		Market(Cat.MAP);
		// unlocking costs 800, so 700 is short and 900 leaves 100
		gm.bonesCount = 700;
		zoneB.expandButton.Tap();
		Assert.Equal(PopupData.forms[(int)PopupData.PopupForm.ZONE_LOCKED][0], pp.messageText.Text);
		pp.rightButton.Tap();
		Assert.Equal(PopupData.forms[(int)PopupData.PopupForm.INSUFFICENT_BONES][0], pp.messageText.Text);
		pp.leftButton.Tap();
		Assert.False(gm.ItemUnlocked("zone b"));
		Assert.True(zoneB.itemLock.gameObject.active);

		gm.bonesCount = 900;
		zoneB.expandButton.Tap();
		pp.rightButton.Tap();
		Assert.False(pp.gameObject.active);
		Assert.Equal(100, gm.bonesCount);
		Assert.True(gm.ItemUnlocked("zone b"));
		Assert.False(zoneB.itemLock.gameObject.active);

		zoneB.expandButton.Tap();
		Assert.True(mv.gameObject.active);
		Assert.Equal("zone b", mv.itemName);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ExpandedMapView_BossBonus_LevelButtonsUpToZoneLevel_PickLevel_PlayLoadsZone() {
		Market(Cat.MAP);
		boss.expandButton.Tap();
		EngineHost.Step();
		Assert.Equal("market bonus", mv.marketBonusText.Text);
		Assert.Equal("bonus", mv.marketBonusDsecriptionText.Text);
		Assert.True(mv.boss.active);
		// the Niklas box is index 2
		Assert.Equal(2, gm.mapItemSelected);
		mv.closeButton.Tap();

		zoneA.expandButton.Tap();
		// zone level 2 enables the first two buttons and selects the second as mission 2
		Assert.Equal(new[] { true, true, false }, mv.zoneLevels.Select(r => r.controlIsEnabled));
		Assert.True(mv.zoneLevels[1].Value);
		Assert.Equal(2, gm.missionNumberSelected);
		Assert.Equal(0, gm.mapItemSelected);
		mv.zoneLevels[0].Tap();
		Assert.Equal(1, gm.missionNumberSelected);

		// the play button loads zoneA, registered here as level 2
		EngineHost.RegisterLevel(2, "zoneA", () => { });
		mv.playButton.Tap();
		EngineHost.Step();
		Assert.Equal("zoneA", EngineHost.LoadedLevelName);
		Assert.True(gm.startedGameplay);
		Assert.Equal(gm, GameManager.Instance);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ExpandedView_TryOnUnownedRestoredOnClose_BuyEquipsIt_EquipOwned() {
		Market(Cat.RANGED);
		// opening the unowned shotgun tries it on, and closing puts the pistol back and clears
		// ifshow
		Open(gm.rangedItems[1]);
		Assert.Equal("shotgun", gm.rangedName);
		Assert.True(GameManager.ifshow);
		ev.closeButton.Tap();
		Assert.Equal("pistol", gm.rangedName);
		Assert.False(GameManager.ifshow);

		Tab(Cat.MELEE);
		Open(gm.meleeItems[1]);
		Assert.Equal("shovel", gm.meleeName);
		// the shovel costs 200, so 1000 - 200 = 800, and a bought item stays equipped after close
		ev.buyButton.Tap();
		Assert.True(gm.ItemOwned("shovel"));
		Assert.Equal(800, gm.bonesCount);
		Assert.Equal("Equipped", ev.statusOverlay.AnimName);
		ev.closeButton.Tap();
		Assert.Equal("shovel", gm.meleeName);

		Open(gm.meleeItems[0]);
		Assert.Equal("Owned", ev.statusOverlay.AnimName);
		ev.equipButton.Tap();
		Assert.Equal("tire iron", gm.meleeName);
		Assert.Equal("Equipped", ev.statusOverlay.AnimName);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ExpandedView_UpgradeRaisesLevelAndCapacity_ShortOfBonesShowsPopupAndChangesNothing() {
		Market(Cat.CHARACTERS);
		max.expandButton.Tap();
		EngineHost.Step();
		// 100 is short of the upgrade cost of 300, so a popup shows, the level stays 0 and closing
		// it leaves input blocked
		gm.bonesCount = 100;
		ev.upgradeButton.Tap();
		Assert.True(pp.gameObject.active);
		Assert.Equal(0, gm.GetCharacterItem("max").itemLevel);
		pp.leftButton.Tap();
		Assert.True(gm.blockInput);

		gm.bonesCount = 1000;
		// 1000 - 300 = 700, and level 1 takes damage 20 and capacity 150; the view's text has a
		// space after the colon, the box's has none
		ev.upgradeButton.Tap();
		Assert.Equal(700, gm.bonesCount);
		Assert.Equal(1, gm.GetCharacterItem("max").itemLevel);
		Assert.Equal(150, gm.GetCharacterItem("max").itemCapacity);
		Assert.Equal("伤害: 20", ev.dmgText.Text);
		Assert.False(ev.upgradeButton.gameObject.active);
		Assert.Equal("伤害:20", max.dmgText.Text);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ExpandedView_RepairAmmoHeal_PartialRefillPricedProRata() {
		Market(Cat.MELEE);
		// tire iron is 50/100 with 30 per refill for 20 bones; the first refill, 50 -> 80, costs
		// 20, and the next needs only 20 of 30, priced 20*20/30 = 13.33 and charged 14
		Open(gm.meleeItems[0]);
		ev.repairButton.Tap();
		Assert.Equal(80, gm.GetMeleeItem("tire iron").itemContents);
		Assert.Equal(980, gm.bonesCount);
		ev.repairButton.Tap();
		Assert.Equal(100, gm.GetMeleeItem("tire iron").itemContents);
		Assert.Equal(966, gm.bonesCount);
		Assert.False(ev.repairButton.gameObject.active);
		ev.closeButton.Tap();

		Tab(Cat.RANGED);
		// pistol is 10/30 with 10 per refill for 5, so 10 -> 20 and 966 - 5 = 961
		Open(gm.rangedItems[0]);
		ev.buyAmmoButton.Tap();
		Assert.Equal(20, gm.GetRangedItem("pistol").itemContents);
		Assert.Equal(961, gm.bonesCount);
		ev.closeButton.Tap();

		Tab(Cat.CHARACTERS);
		// max is 80/100 with 50 per heal for 40, so the missing 20 costs 40*20/50 = 16, and 961 -
		// 16 = 945
		max.expandButton.Tap();
		EngineHost.Step();
		ev.healButton.Tap();
		Assert.Equal(100, gm.GetCharacterItem("max").itemContents);
		Assert.Equal(945, gm.bonesCount);
		EngineHost.Step();
		Assert.False(ev.healButton.gameObject.active);
		Assert.Empty(EngineHost.Errors);
	}

	static T Arm<T>(string name, Transform parent) where T : Weapon {
		T w = new GameObject(name).AddComponent<T>();
		w.transform.parent = parent;
		return w;
	}

	[Fact]
	public void MarketCharacter_PoseFollowsActiveWeaponTypeAndHold_WeaponsTakeAndStoreItemState() {
		EngineHost.Reset();
		BuildGameManager();
		WeaponManager manager = null;
		Animation anim = null;
		Weapon[] weapons = null;
		EngineHost.BuildScene(() => {
			manager = new GameObject("Max").AddComponent<WeaponManager>();
			manager.gameObject.AddComponent<MarketCharacter>();
			anim = Add<Animation>("model", manager.transform);
			weapons = new Weapon[] { Arm<RangedWeapon>("pistol", manager.transform), Arm<RangedWeapon>("shotgun", manager.transform), Arm<SpecialWeapon>("chainsaw", manager.transform) };
			// holdType is private and set by reflection to make the shotgun two-handed, and the
			// weapons list below is set the same way
			typeof(RangedWeapon).GetField("holdType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(weapons[1], RangedWeapon.RangedWeaponHoldType.TwoHanded);
			typeof(WeaponManager).GetField("weapons", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, weapons);
		});
		// the weapons take contents, capacity and damage from their catalogue items, and the
		// chainsaw takes max's level 0 damage of 10
		Assert.Equal(10f, weapons[0].contents);
		Assert.Equal(30f, weapons[0].capacity);
		Assert.Equal(3f, weapons[0].damage);
		Assert.Equal(10f, weapons[2].damage);
		gm.retriveDevilMax((SpecialWeapon)weapons[2]);
		Assert.Equal(99f, weapons[2].damage);

		EngineHost.Step();
		Assert.True(anim["idleNormal"].enabled);
		manager.ActivateWeapon("shotgun");
		EngineHost.Step();
		Assert.True(anim["idle2HandsWeapon"].enabled);
		Assert.True(anim.IsPlaying("get2HandsWeapon"));
		manager.ActivateWeapon("pistol");
		EngineHost.Step();
		Assert.True(anim["idle1HandWeapon"].enabled);
		Assert.False(anim["idle2HandsWeapon"].enabled);
		manager.ActivateWeapon("chainsaw");
		EngineHost.Step();
		Assert.True(anim["idleSuperMelee"].enabled);
		Assert.True(anim.IsPlaying("getSuperMeleeWeapon"));

		weapons[0].contents = 4;
		// disabling the manager writes the pistol's contents back to its item
		manager.enabled = false;
		Assert.Equal(4, gm.GetRangedItem("pistol").itemContents);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SaveGame_NewGameManagerRestoresBonesOwnedItemsAndEquips() {
		Market(Cat.CHARACTERS);
		// 1234 - 500 for shelly gives the 734 seen after reload; the shovel is equipped by name
		// but never bought, so its name is saved without ownership
		gm.bonesCount = 1234;
		shelly.buyButton.Tap();
		shelly.equipButton.Tap();
		gm.meleeName = "shovel";
		gm.GetMeleeItem("tire iron").itemLevel = 1;
		gm.SaveGame();
		Object.Destroy(gm.gameObject);
		EngineHost.Step();

		BuildGameManager();
		Assert.Equal(734, gm.bonesCount);
		Assert.True(gm.ItemOwned("shelly"));
		Assert.False(gm.ItemOwned("shovel"));
		Assert.Equal("shelly", gm.characterName);
		Assert.Equal("katana", gm.specialName);
		Assert.Equal("shovel", gm.meleeName);
		Assert.Equal("pistol", gm.rangedName);
		Assert.Equal(1, gm.GetMeleeItem("tire iron").itemLevel);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void BossBeaten_UnlockMapItems_MarketReloadKeepsGameManagerAndShowsZoneUnlocked() {
		Market(Cat.MAP);
		GameManager kept = gm;
		// 2 is the niklas map item, whose itemsUnlocked holds zone b
		gm.mapItemSelected = 2;
		gm.UnlockMapItems();
		Assert.True(gm.mapItems[2].itemOwned);
		Assert.True(gm.ItemUnlocked("zone b"));

		// the reloaded market builds a second GameManager, yet after two steps the kept one is
		// still the only one
		EngineHost.RegisterLevel(1, "market", () => { BuildGameManager(); BuildMarket(); });
		Application.LoadLevel("market");
		EngineHost.Step();
		EngineHost.Step();
		Assert.Equal(kept, GameManager.Instance);
		Assert.Equal(1, Object.FindSceneObjectsOfType(typeof(GameManager)).Length);
		Tab(Cat.MAP);
		Assert.False(zoneB.itemLock.gameObject.active);
		boss.expandButton.Tap();
		EngineHost.Step();
		Assert.Equal("defeated", mv.marketBonusText.Text);
		Assert.Equal("niklas_unlocked", mv.bossImage.AnimName);
		Assert.Empty(EngineHost.Errors);
	}
}
