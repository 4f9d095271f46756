/*
 * Computes fingerprints of the installed Android app for integrity checks: a SHA-1 of libunity.so,
 * the signing certificate as a character string, that signature's hashCode in hex, and an MD5 of
 * classes.dex read from inside the APK. Awake registers the first instance as a static singleton
 * and wires each check to a public delegate so other scripts can call them. The dex check is a
 * coroutine that stores its result in dexmd5code, so callers must run it to completion before
 * reading that field.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class ProtectCheck : MonoBehaviour {

	public static ProtectCheck instance;

	public delegate IEnumerator CheckGameDex();
	public delegate string CheckSignatureCodeFunction();
	public delegate string CheckSignatureHashFunction();
	public delegate string CheckNativeFunction();

	public CheckNativeFunction checkNativeFunction;
	public CheckSignatureCodeFunction checkSignatureCodeFunction;
	public CheckSignatureHashFunction checkSignatureHashFunction;
	public CheckGameDex checkGameDex;
	
	void Awake(){
		// Only the first ProtectCheck becomes instance; later ones still wire up their own
		// delegates.
		if(instance == null){
				instance = this;
		}
		checkNativeFunction = CheckNative;
		checkSignatureCodeFunction = CheckSignatureCode;
		checkSignatureHashFunction = CheckSignatureHash;
		checkGameDex = CheckDexFile;
	}
	System.Collections.IEnumerator CheckDexFile ()
	{
		// A jar:file URL with the !/ separator addresses the classes.dex entry inside the APK at
		// Application.dataPath, so WWW reads it straight from the archive.
		string urlScheme = "jar:file://";  
        string apkPath = Application.dataPath;  
        string separator = "!/";  
        string entry = "classes.dex";     
        string url = urlScheme + apkPath + separator + entry;  
        WWW www = new WWW(url);  
        // Suspends until the read finishes; dexmd5code stays empty until the hash below is stored.
        yield return www;  
        MD5 md5 = new MD5CryptoServiceProvider();  
        byte[] hash = md5.ComputeHash(www.bytes);  
        StringBuilder sb = new StringBuilder();  
        // Each byte becomes two lowercase hex digits, so the 16-byte MD5 yields 32 characters.
        for (int i = 0; i < hash.Length; i++){  
        sb.Append(hash[i].ToString("x2"));  
        }  
        dexmd5code = sb.ToString();

	}

	public string dexmd5code = string.Empty;

	/// <summary>
	/// Locates libunity.so through the activity's ApplicationInfo.nativeLibraryDir and hashes the
	/// whole file with SHA-1, giving 40 lowercase hex characters; if the file is missing, opening
	/// it with FileMode.Open throws.
	/// </summary>
	string CheckNative ()
	{
		AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");  
		AndroidJavaObject ai = jo.Call<AndroidJavaObject> ("getApplicationInfo");  
		string nativeLibraryDir = ai.Get<string > ("nativeLibraryDir");  
		string libunityPath = Path.Combine (nativeLibraryDir, "libunity.so");    

		FileStream fstream = new FileStream (libunityPath, FileMode.Open, FileAccess.Read);  
        SHA1 sha1 = new SHA1CryptoServiceProvider();  
        byte[] hash = sha1.ComputeHash(fstream);  
        fstream.Close ();  
        StringBuilder sb = new StringBuilder();  
        for (int i = 0; i < hash.Length; i++)  
        {  
            sb.Append(hash[i].ToString("x2"));  
        }   
		return sb.ToString ();
	}

	string CheckSignatureCode ()
	{
		AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");//找到该类     
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");     
		 
		AndroidJavaObject pm = jo.Call<AndroidJavaObject> ("getPackageManager");     
		string packageName = jo.Call<string> ("getPackageName");
		// 64 is Android's PackageManager.GET_SIGNATURES flag, which makes getPackageInfo fill the
		// signatures array.
		int GET_SIGNATURES = 64;     
		AndroidJavaObject pi = pm.Call<AndroidJavaObject> ("getPackageInfo", packageName, GET_SIGNATURES);   
		  
		AndroidJavaObject[] signatures = pi.Get<AndroidJavaObject[]> ("signatures");    
		string string_of_signed_code = string.Empty;
		Debug.Log(string_of_signed_code.Length);  
		// Each pass overwrites the string, so with several signatures only the last one's
		// toCharsString is returned, and with none the result stays empty.
		for (int i = 0; i < signatures.Length; i++) {      
			string_of_signed_code = signatures [i].Call<string> ("toCharsString");      
			
		} 
        return string_of_signed_code;
	    
	}
	  

	string CheckSignatureHash ()
	{
		AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");//找到该类     
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");     
		 
		AndroidJavaObject pm = jo.Call<AndroidJavaObject> ("getPackageManager");     
		string packageName = jo.Call<string> ("getPackageName");
		int GET_SIGNATURES = 64;     
		AndroidJavaObject pi = pm.Call<AndroidJavaObject> ("getPackageInfo", packageName, GET_SIGNATURES);   
		AndroidJavaObject[] signatures = pi.Get<AndroidJavaObject[]> ("signatures");    
		string signatureHash = string.Empty;
		for (int i = 0; i < signatures.Length; i++) {      
			// hashCode is a 32-bit int formatted as uppercase hex without leading zeros; as in
			// CheckSignatureCode, only the last signature counts.
			signatureHash = signatures [i].Call<int> ("hashCode").ToString ("X");//hashcode转换成为16进制字符串      
		} 
		return signatureHash ;
	    
	}
}
