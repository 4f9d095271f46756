// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class EnemyGeneratorManager : MonoBehaviour {
	public static EnemyGeneratorManager Instance { get { return null; } }
	public void EnableGenerators(bool enable) {}
	public void KillEnemies() {}
}
