/*
 * Runs the integrity checks at startup. It gathers the native library hash, signing string,
 * signature hash and dex MD5 from ProtectCheck, waiting for the dex coroutine before reading its
 * result, and compares them with ProtectSettings. On an empty result or any mismatch it sets
 * isPiracy, shows LabelOfPri and quits after three seconds.
 */
using UnityEngine;
using System.Collections;

public class test : MonoBehaviour {
	
	string nativeCode;
	
	string signatureCode;
	
	string signatureHash;
	
	string dexmd5;
	
	public GameObject LabelOfPri;

	
	bool isPiracy;
	
	IEnumerator Start ()
	{
		// ProtectCheck.instance must already be set by its Awake, so that object has to be in the
		// scene.
		nativeCode = ProtectCheck.instance.checkNativeFunction ();
		
		signatureCode =  ProtectCheck.instance.checkSignatureCodeFunction ();
		
		signatureHash = ProtectCheck.instance.checkSignatureHashFunction ();
		
		yield return StartCoroutine (ProtectCheck.instance.checkGameDex ());
		
		dexmd5 = ProtectCheck.instance.dexmd5code;
		
		// The dex hash is not part of this emptiness test.
		if ((nativeCode == string.Empty) || (signatureCode == string.Empty) || (signatureHash == string.Empty))
		{
			isPiracy = true;
			DaobanShow ();
		}
		else if ((string.Compare (nativeCode, ProtectSettings.nativeCode) == 0) && (signatureCode.Contains(ProtectSettings.signatureCode)) && (string.Compare (signatureHash, ProtectSettings.signatureHash) == 0) && (string.Compare (dexmd5, ProtectSettings.dexmd5) == 0))
		{
			isPiracy = false;
		}
		else if((string.Compare (nativeCode, ProtectSettings.nativeCode) != 0) || (string.Compare (signatureCode, ProtectSettings.signatureCode) != 0) || (string.Compare (signatureHash, ProtectSettings.signatureHash) != 0) || (string.Compare (dexmd5, ProtectSettings.dexmd5) != 0))
		{
			isPiracy = true;
			DaobanShow ();
		}
	}
	
	public void DaobanShow ()
	{
		LabelOfPri.active = true;
		// Quit is invoked by name after 3 seconds, so the label stays visible meanwhile.
		Invoke ("Quit", 3.0f);
	}
	public void Quit()
	{
		Application.Quit ();
	}
}
