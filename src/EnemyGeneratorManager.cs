using UnityEngine;
using System.Collections.Generic;

public class EnemyGeneratorManager : MonoBehaviour {
	private static EnemyGeneratorManager _instance;

	public GameObject[] enemyPrefabs;
	public Transform[] spawnPoints;
	public float spawnDelay = 5.0f;
	public float speed = 1.0f;
	public float damage = 1.0f;
	public float scale = 1.0f;
	public bool generatorsEnabled;
	private float spawnTimer;
	private List<Enemy> spawnedEnemies = new List<Enemy>();

	public static EnemyGeneratorManager Instance {
		get {
			if (_instance == null)
				_instance = (EnemyGeneratorManager)FindObjectOfType(typeof(EnemyGeneratorManager));
			return _instance;
		}
	}

	void Update() {
		if (!generatorsEnabled)
			return;
		spawnTimer += Time.deltaTime;
		if (spawnTimer >= spawnDelay) {
			spawnTimer = 0;
			Transform point = spawnPoints[Random.Range(0, spawnPoints.Length)];
			GameObject go = Instantiate(enemyPrefabs[Random.Range(0, enemyPrefabs.Length)], point.position, point.rotation) as GameObject;
			Enemy enemy = go.GetComponent<Enemy>();
			enemy.spawned = true;
			enemy.speed = speed;
			enemy.damage = damage;
			enemy.scale = scale;
			spawnedEnemies.Add(enemy);
		}
	}

	public void EnableGenerators(bool enable) {
		generatorsEnabled = enable;
		spawnTimer = 0;
	}

	public void KillEnemies() {
		foreach (Enemy enemy in spawnedEnemies) {
			if (enemy != null) {
				Ray ray = new Ray(enemy.transform.position, Vector3.forward);
				RaycastHit hit = new RaycastHit();
				hit.point = enemy.transform.position;
				enemy.SendMessage("OnHit", new RayAndHit(ray, hit, 1000000, 0), SendMessageOptions.DontRequireReceiver);
			}
		}
		spawnedEnemies.Clear();
	}
}
