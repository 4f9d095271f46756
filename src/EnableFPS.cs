/*
 * Makes every direct child active or inactive to match GameManager.Instance.enableFPS, at Start
 * and again whenever the flag changes.
 */
using UnityEngine;

public class EnableFPS : MonoBehaviour {
	private bool toggleState;
	// Use this for initialization
	void Start () {
		toggleState = GameManager.Instance.enableFPS;
		SetActiveRecursively(toggleState);
	}
	
	// Update is called once per frame
	void Update () {
		// Checking against the cached toggleState limits updates to frames where the flag has
		// changed.
		if (toggleState == false && GameManager.Instance.enableFPS == true){
			toggleState = true;
			SetActiveRecursively(toggleState);
		}else
		if (toggleState == true && GameManager.Instance.enableFPS == false){
			toggleState = false;
			SetActiveRecursively(toggleState);
		}
	}
	
	/// <summary>
	/// This object itself stays active, so polling continues while its children are hidden.
	/// </summary>
	private void SetActiveRecursively(bool state){
		foreach (Transform child in transform){
			child.gameObject.SetActiveRecursively(state);	
		}		
	}
}
