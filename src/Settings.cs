/*
 * A single static flag, readable without any instance; it starts false.
 */
using UnityEngine;

public class Settings : MonoBehaviour {

	public static bool isDubug = false;//是否开启打印信息

}
