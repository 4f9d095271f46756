/*
 * Shows a splash logo and then loads scene 1. Awake sizes a GUITexture to two thirds of the screen
 * width and centres it. Start fades it in, waits, fades it out, waits again and loads the level.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour {

	public Texture[] texs;
	public GUITexture logo;
	float SCwidth;
	float SCheight;
	float LGwidth;
	float LGheight;
	float px;
	float py;
	Color transparent = new Color (1, 1, 1, 0);
	Color opaque = new Color(1,1,1,1);
	
	void Awake(){
		
		logo.texture = texs[0];
		logo.color = transparent;
		SCwidth = Screen.width;
		SCheight = Screen.height;
		LGwidth = SCwidth/3*2;
		// Width-to-height ratio is 2.5: on a 1200-wide screen the logo is 800 by 320 pixels.
		LGheight = LGwidth/2.5f;
		px = SCwidth/2 - LGwidth/2;
		py = SCheight/2 - LGheight/2;
		logo.pixelInset = new Rect(px,py,LGwidth,LGheight);
	}
	
	// Use this for initialization
	IEnumerator Start () {
		
		
		logo.texture = texs[1];
		StartCoroutine (Fade (transparent, opaque, 0.01f));
		yield return new WaitForSeconds (2f);
		StartCoroutine (Fade (opaque, transparent, 0.1f));
		yield return new WaitForSeconds (2f);
		
		Application.LoadLevel (1);
	}
	
	IEnumerator Fade (Color a, Color b, float speed)
	{
		// Each fixed step moves a by the given fraction of the remaining gap, so the loop ends
		// only once a compares equal to b.
		while (a != b) {
			
			yield return new WaitForFixedUpdate ();
			
			a = Color.Lerp (a, b, speed);
			
			logo.color = a;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
}
