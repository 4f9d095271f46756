// PLACEHOLDER (delete when the real classes are written)
using UnityEngine;
public class DialogBox : MonoBehaviour {
	public bool isActive;
	public static DialogBox Instance { get { return null; } }
	public void Close() {}
	public void DoDialog(string dialog, Vector3 position, bool b) {}
}
public class DialogData {
	public static string dialogCayhilleDeathMsg, dialogCayhilleEnterMsg, dialogEdgarDeathMsg, dialogEdgarEnterMsg, dialogNIklasDeathMsg, dialogNIklasEnterMsg;
	public static string dialogTinyCayhilleEndMsg, dialogTinyCayhilleStartMsg, dialogTinyEdgarEndMsg, dialogTinyEdgarStartMsg, dialogTinyNiklasEndMsg, dialogTinyNiklasStartMsg;
}
