// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class Projectile : MonoBehaviour { public float damage, force; public GameObject Owner { set {} } }
