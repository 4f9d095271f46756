using UnityEngine;

/// <summary>
/// Rigidbody Interpolation. Records the transform at each physics step and
/// interpolates between the last two recorded states every frame.
/// </summary>
public class RigidbodyInterpolator: MonoBehaviour
{
	/// <summary>
	/// A struct to track State
	/// </summary>
	internal struct RigidbodyState
	{
		internal Vector3 position;
		internal Quaternion rotation;
		internal float timestamp;

		internal RigidbodyState(Vector3 position, Quaternion rotation, float timestamp)
		{
			this.position = position;
			this.rotation = rotation;
			this.timestamp = timestamp;
		}
	}

	/// <summary>
	/// Interpolated position of the Transform of this GameObject.
	/// </summary>
	private Vector3 position;

	/// <summary>
	/// Interpolated rotation of the Transform of this GameObject.
	/// </summary>
	private Quaternion rotation;

	private RigidbodyState currentState;
	private RigidbodyState previousState;

	[SerializeField]
	private RigidbodyInterpolation interpolation = RigidbodyInterpolation.Interpolate;

	public RigidbodyInterpolation Interpolation
	{
		get
		{
			return interpolation;
		}
	}

	public Vector3 Position
	{
		get
		{
			return position;
		}
	}

	public Quaternion Rotation
	{
		get
		{
			return rotation;
		}
	}

	private void Awake()
	{
		position = transform.position;
		rotation = transform.rotation;
		currentState = new RigidbodyState(transform.position, transform.rotation, Time.time);
		// Both states start equal, so the output pose holds still until two physics steps have
		// been recorded.
		previousState = currentState;
	}

	private void Update()
	{
		// Fraction of a fixed step elapsed since the last record, e.g. fixedDeltaTime 0.02 and
		// 0.01 s elapsed gives 0.5, halfway; Lerp and Slerp clamp it to 0..1.
		float percentageTransition = (Time.time - currentState.timestamp) / Time.fixedDeltaTime;
		position = Vector3.Lerp(previousState.position, currentState.position, percentageTransition);
		rotation = Quaternion.Slerp(previousState.rotation, currentState.rotation, percentageTransition);
	}

	private void FixedUpdate()
	{
		// Must copy before overwriting currentState, or both states would hold the same pose.
		previousState = currentState;
		currentState = new RigidbodyState(transform.position, transform.rotation, Time.time);
	}
}
