// Stand-in for the iTween plug-in (Bob Berkebile): only Hash, FadeTo, ShakePosition and CameraFadeTo, written from
// the game's calls. Each tween is an iTween component on its target, run from its Update; when "time" (default 1 s)
// has passed it sends "onComplete" to "onCompleteTarget", else to the target.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	string method;
	Hashtable args;
	float time = 1f;
	float elapsed;
	Renderer[] renderers;
	float[] startAlphas;
	Vector3 startPosition;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void FadeTo(GameObject target, Hashtable args) {
		Launch(target, "FadeTo", args);
	}

	public static void ShakePosition(GameObject target, Hashtable args) {
		Launch(target, "ShakePosition", args);
	}

	// No camera fade is drawn here: it waits "time", then completes.
	public static void CameraFadeTo(Hashtable args) {
		GameObject host = GameObject.Find("iTween Camera Fade");
		if (host == null)
			host = new GameObject("iTween Camera Fade");
		Launch(host, "CameraFadeTo", args);
	}

	static void Launch(GameObject target, string method, Hashtable args) {
		// The game repeats some calls every frame; a call like one already running is ignored.
		foreach (iTween running in target.GetComponents<iTween>())
			if (running.method == method)
				return;
		iTween tween = target.AddComponent<iTween>();
		tween.method = method;
		tween.args = args;
		if (args.Contains("time"))
			tween.time = Convert.ToSingle(args["time"]);
	}

	void Start() {
		renderers = GetComponentsInChildren<Renderer>();
		startAlphas = new float[renderers.Length];
		for (int i = 0; i < renderers.Length; i++)
			startAlphas[i] = renderers[i].material.color.a;
		startPosition = transform.position;
	}

	void Update() {
		elapsed += Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		if (method == "FadeTo") {
			float alpha = Convert.ToSingle(args["alpha"]);
			for (int i = 0; i < renderers.Length; i++) {
				Color c = renderers[i].material.color;
				c.a = Mathf.Lerp(startAlphas[i], alpha, t);
				renderers[i].material.color = c;
			}
		} else if (method == "ShakePosition") {
			Vector3 amount = new Vector3(Key("x"), Key("y"), Key("z")) * (1f - t);
			transform.position = startPosition + new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z));
		}
		if (t < 1f)
			return;
		if (method == "ShakePosition")
			transform.position = startPosition;
		Destroy(this);
		if (args.Contains("onComplete")) {
			GameObject target = args.Contains("onCompleteTarget") ? (GameObject)args["onCompleteTarget"] : gameObject;
			target.SendMessage((string)args["onComplete"], SendMessageOptions.DontRequireReceiver);
		}
	}

	float Key(string name) {
		return args.Contains(name) ? Convert.ToSingle(args[name]) : 0f;
	}
}
