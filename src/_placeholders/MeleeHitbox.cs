// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class MeleeHitbox : MonoBehaviour { public float damage, force; public void OnAttack() {} }
