// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public static class Mathx {
	public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n) { return 0; }
	public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) { return v; }
}
