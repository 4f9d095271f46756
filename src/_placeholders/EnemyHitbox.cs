// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class EnemyHitbox : MonoBehaviour { public float damage; public void OnAttack() {} }
