using UnityEngine;
using System.Collections;

public class ONGUIS : MonoBehaviour {
	 
	void Awake()
	{
		// Keeps the screenshot button present in every later scene.
		DontDestroyOnLoad (gameObject);
	}	
	
	void OnGUI()
	{
		if(GUI.Button(new Rect(0,0,200,200),"shoutscreen")){ 
			
			// The relative file name and the persistentDataPath handed to the Java side must refer
			// to the same place.
			Application.CaptureScreenshot("Screenshot.png");
			StartCoroutine(Share());
		}
	}
	
	// the screenshot is written at the end of the frame: share it on the next one
	IEnumerator Share()
	{
		yield return null;
		AndroidJavaClass jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject joa = jo.GetStatic<AndroidJavaObject>("currentActivity");
		joa.Call("ShareWeiBo",Application.persistentDataPath);
	}
}
