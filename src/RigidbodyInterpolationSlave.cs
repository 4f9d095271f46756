using UnityEngine;

/// <summary>
/// Attach this script to a GameObject you would like to have the smoothness of an interpolated RigidBody
/// without this actual Rigidbody applying any forces.
/// </summary>
public class RigidbodyInterpolationSlave : MonoBehaviour
{
    /// <summary>
    /// Please assign this through the editor
    /// </summary>
    [SerializeField]
    private RigidbodyInterpolator interpolator;

    public RigidbodyInterpolator Interpolator
    {
        get
        {
            return interpolator;
        }
    }

    private void Awake()
    {
        if (interpolator == null)
        {
            Debug.LogError("Please assign a RigidbodyInterpolator to this slave");
        }
    }

    /// <summary>
    /// Copies the interpolator's smoothed pose every frame, so this object trails the recorded
    /// physics state by up to one fixed step.
    /// </summary>
    private void Update()
    {
        this.transform.position = interpolator.Position;
        this.transform.rotation = interpolator.Rotation;
    }
}
