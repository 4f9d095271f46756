/*
 * Turns taps on the HUD buttons into weapon actions and re-raises what the weapons do as typed
 * events. Start subscribes to every Weapon under the player, builds the charge timer, wires the
 * buttons and announces the starting mode. Every button handler does nothing while SceneManager's
 * blockInput is set. Update polls WeaponManager's active weapon and raises OnWeaponChanged
 * whenever it differs from the last one seen.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
	public delegate void AttackHandler();
	public delegate void RangedWeaponFiredHandler(RangedWeapon weapon);
	public delegate void WeaponChangedHandler(Weapon weapon);

	private static PlayerController _instance;

	/// <summary>
	/// Found on first use and cached; it is null when no PlayerController is in the scene.
	/// </summary>
	public static PlayerController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (PlayerController)FindObjectOfType(typeof(PlayerController));
			}
			return _instance;
		}
	}

	public event AttackHandler OnMeleeAttack;
	public event AttackHandler OnSpecialAttack;
	public event AttackHandler OnChargedAttack;
	public event RangedWeaponFiredHandler OnRangedWeaponFired;
	public event WeaponChangedHandler OnWeaponChanged;

	// Written by AnimationController when "OnWeaponModeChanged" is received.
	public Weapon.WeaponType weaponMode = Weapon.WeaponType.Melee;
	public Transform weaponTransformLeft;
	public float chargeTime = 1f;

	// HUD controls.
	public UIButton buttonAttack;
	public UIButton buttonCharge;
	public UIButton buttonMelee;
	public UIButton buttonRanged;
	public UIButton buttonSpecial;
	public UIButton buttonNextWeapon;
	public UIButton buttonPrevWeapon;

	private WeaponManager weaponManager;
	private Weapon activeWeapon;
	private Timer chargeTimer;

	public Weapon.WeaponType CurrentMode
	{
		get { return weaponMode; }
	}

	public bool IsAiming { get; set; }

	void Start()
	{
		weaponManager = WeaponManager.Instance;
		// Only weapons already under the player at Start are subscribed. A weapon added later
		// never reaches these events.
		foreach (Weapon weapon in GetComponentsInChildren<Weapon>())
		{
			weapon.OnWeaponFired += OnWeaponFired;
		}
		chargeTimer = new Timer(chargeTime, OnCharged, false);

		buttonAttack.SetValueChangedDelegate(OnAttackButton);
		buttonCharge.SetValueChangedDelegate(OnChargeButton);
		buttonMelee.SetValueChangedDelegate(OnMeleeButton);
		buttonRanged.SetValueChangedDelegate(OnRangedButton);
		buttonSpecial.SetValueChangedDelegate(OnSpecialButton);
		buttonNextWeapon.SetValueChangedDelegate(OnNextWeaponButton);
		buttonPrevWeapon.SetValueChangedDelegate(OnPrevWeaponButton);

		// Announces the starting mode, Melee by default, so listeners and IsAiming begin in step.
		SetMode(weaponMode);
	}

	void Update()
	{
		// The cached weapon starts as null, so the first Update raises OnWeaponChanged for the
		// first active weapon.
		if (weaponManager.activeWeapon != activeWeapon)
		{
			activeWeapon = weaponManager.activeWeapon;
			if (OnWeaponChanged != null)
				OnWeaponChanged(activeWeapon);
		}
	}

	void SetMode(Weapon.WeaponType mode)
	{
		// Only Ranged mode aims. The mode goes out as a message to components on this object
		// instead of being stored here.
		IsAiming = mode == Weapon.WeaponType.Ranged;
		SendMessage("OnWeaponModeChanged", mode, SendMessageOptions.DontRequireReceiver);
	}

	public void StopCharging()
	{
		chargeTimer.Stop();
	}

	void OnCharged()
	{
		// A charge that completes in Ranged mode is ignored.
		if (weaponMode != Weapon.WeaponType.Ranged && OnChargedAttack != null)
			OnChargedAttack();
	}

	void OnWeaponFired(Weapon weapon)
	{
		// A Ranged weapon is passed on cast to RangedWeapon, which gives null if it is not one.
		if (weapon.GetWeaponType() == Weapon.WeaponType.Melee)
		{
			if (OnMeleeAttack != null)
				OnMeleeAttack();
		}
		else if (weapon.GetWeaponType() == Weapon.WeaponType.Special)
		{
			if (OnSpecialAttack != null)
				OnSpecialAttack();
		}
		else if (weapon.GetWeaponType() == Weapon.WeaponType.Ranged)
		{
			if (OnRangedWeaponFired != null)
				OnRangedWeaponFired(weapon as RangedWeapon);
		}
	}

	// Sent by a bone when picked up (its onCollectedMethod).
	void AddBones(int count)
	{
		// With Play's bone of 5 and a count of 0, the count becomes 5. A GameManager must exist in
		// the scene.
		GameManager.Instance.bonesCount += count;
	}

	void OnAttackButton(IUIObject obj)
	{
		// Fires toward the camera's current fire point.
		if (!SceneManager.Instance.blockInput) weaponManager.FireWeapon(PlayerCamera.Instance.firePoint);
	}

	void OnChargeButton(IUIObject obj)
	{
		if (!SceneManager.Instance.blockInput) chargeTimer.Start();
	}

	void OnMeleeButton(IUIObject obj)
	{
		if (!SceneManager.Instance.blockInput) SetMode(Weapon.WeaponType.Melee);
	}

	void OnRangedButton(IUIObject obj)
	{
		if (!SceneManager.Instance.blockInput) SetMode(Weapon.WeaponType.Ranged);
	}

	void OnSpecialButton(IUIObject obj)
	{
		if (!SceneManager.Instance.blockInput) SetMode(Weapon.WeaponType.Special);
	}

	void OnNextWeaponButton(IUIObject obj)
	{
		if (!SceneManager.Instance.blockInput) weaponManager.ActivateNextWeapon();
	}

	void OnPrevWeaponButton(IUIObject obj)
	{
		if (!SceneManager.Instance.blockInput) weaponManager.ActivatePrevWeapon();
	}
}
