/*
 * Keeps its object across scene loads and draws one texture every GUI pass, placed and sized from
 * the screen dimensions.
 */
using UnityEngine;

public class GUI_91 : MonoBehaviour {
	
	public Texture Gui_91;
	
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
	}
	
	void OnGUI () {
		
		// The top edge sits at 80/1200 of the screen height, so 48 pixels on a 720-high screen.
		GUI.DrawTexture(new Rect(( Screen.width/2 -  (Gui_91.width * Screen.width/4600)), ( 80*Screen.height/1200 ) ,( Gui_91.width * Screen.width/2400) ,( Gui_91.height *  Screen.height/1200)),Gui_91);
	}
}
