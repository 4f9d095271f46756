// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class HealthController : MonoBehaviour { public float damage, health, invincibleTimer, maxHealth; public Transform lifeBar; }
