/*
 * Makes every direct child active or inactive to match GameManager.Instance.enableExtras, at Start
 * and again whenever the flag changes.
 */
using UnityEngine;

public class EnableExtras : MonoBehaviour {
	private bool toggleState;
	// Use this for initialization
	void Start () {
		toggleState = GameManager.Instance.enableExtras;
		SetActiveRecursively(toggleState);
	}
	
	// Update is called once per frame
	void Update () {
		// Comparing against the cached state means children are toggled only when the flag
		// changes, not every frame.
		if (toggleState == false && GameManager.Instance.enableExtras == true){
			toggleState = true;
			SetActiveRecursively(toggleState);
		}else
		if (toggleState == true && GameManager.Instance.enableExtras == false){
			toggleState = false;
			SetActiveRecursively(toggleState);
		}
	}
	
	/// <summary>
	/// Only children are toggled, so this object keeps running Update and sees the flag turn back
	/// on.
	/// </summary>
	private void SetActiveRecursively(bool state){
		foreach (Transform child in transform){
			child.gameObject.SetActiveRecursively(state);	
		}		
	}
}
