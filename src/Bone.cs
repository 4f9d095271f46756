using UnityEngine;

public class Bone : PickableItem {

	public int boneCount = 1;

	// Use this for initialization
	void Start () {
		// Destroying this object ends the pickup, and boneCount becomes the argument the collector
		// receives.
		parentObject = gameObject;
		msgParameter = boneCount;
	}

	// Update is called once per frame
	protected override void Update () {
		base.Update();
	}

	protected override void OnTriggerEnter(Collider other) {
		base.OnTriggerEnter(other);
	}
}
