using UnityEngine;

public static class Mathx {
	// v without its component along the plane normal n.
	public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) {
		return v - n * (Vector3.Dot(v, n) / Vector3.Dot(n, n));
	}

	// Angle in degrees from v1 to v2, positive when turning clockwise about n (as Unity rotates).
	public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n) {
		return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
	}
}
