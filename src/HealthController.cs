using UnityEngine;

public class HealthController : MonoBehaviour {
	public float health = 100f;
	public float maxHealth = 100f;
	public float invincibleTimer;
	public Transform lifeBar; // its x scale shows health / maxHealth; hidden at death
	[HideInInspector]
	public float damage; // share of maxHealth taken by the last hit

	void Update() {
		invincibleTimer = Mathf.Max(0f, invincibleTimer - Time.deltaTime);
		if (lifeBar != null) {
			Vector3 scale = lifeBar.localScale;
			scale.x = health / maxHealth;
			lifeBar.localScale = scale;
		}
	}

	void OnHit(RayAndHit rayAndHit) {
		if (invincibleTimer > 0f) return;
		health = Mathf.Max(0f, health - rayAndHit.damage);
		damage = rayAndHit.damage / maxHealth;
		if (health == 0f && lifeBar != null) {
			lifeBar.gameObject.SetActiveRecursively(false);
		}
		SendMessage("OnGotHit", rayAndHit, SendMessageOptions.DontRequireReceiver);
	}
}
