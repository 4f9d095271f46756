using UnityEngine;

public class SceneManager : MonoBehaviour
{
	private static SceneManager _instance;

	public static SceneManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (SceneManager)FindObjectOfType(typeof(SceneManager));
			}
			return _instance;
		}
	}

	public Joystick joystickMove;
	public Joystick joystickAim;
	public bool blockInput;
	public bool keepCameraActive;
	public bool inRageMode;
	[HideInInspector]
	public bool inChargedAttack;

	// HUD.
	public SpriteText weaponCount;
	public AudioClip gameplayMusic;
	public GameObject revivePrompt;
	public UIButton buttonRevive;
	public UIButton buttonEndGame;

	void Start()
	{
		revivePrompt.SetActiveRecursively(false);
		buttonRevive.SetValueChangedDelegate(OnReviveButton);
		buttonEndGame.SetValueChangedDelegate(OnEndGameButton);
	}

	public void OnWeaponChanged()
	{
		weaponCount.Text = ((int)WeaponManager.Instance.activeWeapon.contents).ToString();
	}

	public void PlayGameplayMusic()
	{
		AudioManager.Instance.PlaySnd(gameplayMusic, true);
	}

	// Called on the player's death: offers the revive prompt. The game's input stays blocked meanwhile,
	// EZ GUI's is opened again so that the prompt's buttons can be tapped.
	public void Resurrect()
	{
		blockInput = true;
		UIManager.instance.blockInput = false;
		revivePrompt.SetActiveRecursively(true);
	}

	void OnReviveButton(IUIObject obj)
	{
		revivePrompt.SetActiveRecursively(false);
		blockInput = false;
		AnimationController.Instance.Revive();
	}

	void OnEndGameButton(IUIObject obj)
	{
		PlayerController.Instance.SendMessage("OnEndGame");
		WeaponManager.Instance.enabled = false; // its OnDisable stores the weapons before the save
		GameManager.Instance.SaveGame();
		Application.LoadLevel("market");
	}
}
