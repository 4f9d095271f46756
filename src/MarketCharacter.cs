/*
 * Keeps a single character's legacy Animation in step with the weapon that WeaponManager reports
 * as active. Start sets up two layers: looping idle or aim poses on layer 1 and one-shot draw
 * clips on layer 2. Update polls the active weapon each frame and calls OnWeaponChanged only when
 * it differs from the cached weapon. OnWeaponChanged turns off every layer 1 loop and turns one
 * back on, then cross-fades to the matching draw clip. Start must run before the first Update,
 * because OnWeaponChanged relies on playerAnimation already being found.
 */
using UnityEngine;

public class MarketCharacter : MonoBehaviour {

	//MarketCharacter is a singleton, so this is where we keep the static version of it
	private static MarketCharacter _instance = null;
    /// <summary>
    /// Set in Start from this object or a child only when nothing has been assigned yet; every
    /// later call depends on it.
    /// </summary>
    private Animation playerAnimation = null;
    private Weapon currentWeapon = null;

    [SerializeField]
    private string idle = "idleNormal";

    [SerializeField]
    private string idleMelee = "idleMelee";

    [SerializeField]
    private string idleSpecial = "idleSuperMelee";

    [SerializeField]
    private string oneHandWeaponDraw = "get1HandWeapon";

    [SerializeField]
    private string oneHandWeaponAimLoop = "idle1HandWeapon";

    [SerializeField]
    private string twoHandWeaponDraw = "get2HandsWeapon";

    [SerializeField]
    private string twoHandWeaponAimLoop = "idle2HandsWeapon";

    [SerializeField]
    private string meleeWeaponDraw = "get1HandWeapon";

    [SerializeField]
    private string specialWeaponDraw = "getSuperMeleeWeapon";

    /// <summary>
    /// Starts as OneHanded rather than None so the first Update still sees a mismatch when no
    /// weapon is active. For example, with a null cached weapon and a null ActiveWeapon, OneHanded
    /// != None is true, so OnWeaponChanged(null) sets None and idle, and later frames stop calling
    /// it.
    /// </summary>
    private RangedWeapon.RangedWeaponHoldType currentWeaponHoldType = RangedWeapon.RangedWeaponHoldType.OneHanded;

    public static MarketCharacter Instance
    {
        get {
            // Finds the object lazily on first access; if none is in the scene this stays null and
            // the search runs again on the next access.
            if (_instance == null)
                _instance = FindObjectOfType(typeof(MarketCharacter)) as MarketCharacter;
            return _instance;
        }
    }

	// Use this for initialization
	void Start () {
        if (playerAnimation == null)
        {
            playerAnimation = GetComponentInChildren<Animation>();
        }

        playerAnimation.Stop();

        // Every serialized name must match a clip on the Animation, or the indexer finds no state
        // and the property assignments fail.
        playerAnimation[idle].layer = 1;
        playerAnimation[idle].weight = 1;
        playerAnimation[idle].wrapMode = WrapMode.Loop;

        playerAnimation[idleMelee].layer = 1;
        playerAnimation[idleMelee].weight = 1;
        playerAnimation[idleMelee].wrapMode = WrapMode.Loop;

        // Draw clips sit on layer 2 and play once, so they override the layer 1 loop, and the loop
        // shows through when they end.
        playerAnimation[meleeWeaponDraw].layer = 2;
        playerAnimation[meleeWeaponDraw].wrapMode = WrapMode.Once;

        playerAnimation[idleSpecial].layer = 1;
        playerAnimation[idleSpecial].weight = 1;
        playerAnimation[idleSpecial].wrapMode = WrapMode.Loop;

        playerAnimation[specialWeaponDraw].layer = 2;
        playerAnimation[specialWeaponDraw].wrapMode = WrapMode.Once;

        playerAnimation[oneHandWeaponAimLoop].layer = 1;
        playerAnimation[oneHandWeaponAimLoop].weight = 1;
        playerAnimation[oneHandWeaponAimLoop].wrapMode = WrapMode.Loop;

        playerAnimation[oneHandWeaponDraw].layer = 2;
        playerAnimation[oneHandWeaponDraw].wrapMode = WrapMode.Once;

        playerAnimation[twoHandWeaponAimLoop].layer = 1;
        playerAnimation[twoHandWeaponAimLoop].weight = 1;
        playerAnimation[twoHandWeaponAimLoop].wrapMode = WrapMode.Loop;

        playerAnimation[twoHandWeaponDraw].layer = 2;
        playerAnimation[twoHandWeaponDraw].wrapMode = WrapMode.Once;
	}
	
	// Update is called once per frame
	void Update () {
        // Compares by reference, so re-equipping the same weapon object does not replay the draw.
        if ((currentWeapon == null && currentWeaponHoldType != RangedWeapon.RangedWeaponHoldType.None) || currentWeapon != WeaponManager.Instance.ActiveWeapon)
        {
            OnWeaponChanged(WeaponManager.Instance.ActiveWeapon);
        }
    }

    private void OnWeaponChanged(Weapon newWeapon)
    {
        currentWeapon = newWeapon;
        // Only ranged weapons carry a hold type, and the cast depends on this check.
        if (newWeapon != null && newWeapon.GetWeaponType() == Weapon.WeaponType.Ranged)
        {
            currentWeaponHoldType = ((RangedWeapon)newWeapon).HoldType;
        }
        else
        {
            currentWeaponHoldType = RangedWeapon.RangedWeaponHoldType.None;
        }

        // Turns off all loops first so that only one loop stays enabled afterwards.
        playerAnimation[idle].enabled = false;
        playerAnimation[idleMelee].enabled = false;
        playerAnimation[idleSpecial].enabled = false;
        playerAnimation[oneHandWeaponAimLoop].enabled = false;
        playerAnimation[twoHandWeaponAimLoop].enabled = false;

        if (newWeapon != null)
        {
            if (newWeapon.GetWeaponType() == Weapon.WeaponType.Ranged)
            {
                // Any hold type other than TwoHanded, including None, falls through to the
                // one-handed clips.
                if (currentWeaponHoldType == RangedWeapon.RangedWeaponHoldType.TwoHanded)
                {
                    playerAnimation[twoHandWeaponAimLoop].enabled = true;

                    playerAnimation.CrossFade(twoHandWeaponDraw);
                }
                else
                {
                    playerAnimation[oneHandWeaponAimLoop].enabled = true;

                    playerAnimation.CrossFade(oneHandWeaponDraw);
                }
            }
            else if (newWeapon.GetWeaponType() == Weapon.WeaponType.Melee)
            {
                playerAnimation[idleMelee].enabled = true;

                playerAnimation.CrossFade(meleeWeaponDraw);
            }
            else if (newWeapon.GetWeaponType() == Weapon.WeaponType.Special)
            {
                playerAnimation[idleSpecial].enabled = true;

                playerAnimation.CrossFade(specialWeaponDraw);
            }
            else //something went wrong, set to unarmed
            {
                playerAnimation[idle].enabled = true;

                playerAnimation.CrossFade(idle);
            }
        }
        else
        {
            // With no active weapon, the plain idle loop is both enabled and faded to, since there
            // is no draw clip.
            playerAnimation[idle].enabled = true;

            playerAnimation.CrossFade(idle);
        }
    }
}
