/*
 * Plays each clip on its own new GameObject with an AudioSource, placed at the given transform's
 * position when one is passed, and returns that source. A non-looping sound's object is destroyed
 * by a coroutine on the manager after clip.length seconds; a looping one is left for the caller to
 * stop through the returned source. Instance finds the scene's manager or creates one.
 */
using UnityEngine;
using System.Collections;

public class AudioManager : MonoBehaviour {
	private static AudioManager instance;

	public static AudioManager Instance {
		get {
			if (instance == null) {
				instance = (AudioManager)FindObjectOfType(typeof(AudioManager));
				if (instance == null) {
					instance = new GameObject("AudioManager").AddComponent<AudioManager>();
				}
			}
			return instance;
		}
	}

	public AudioSource PlaySnd(AudioClip clip) {
		return PlaySnd(clip, null, false);
	}

	public AudioSource PlaySnd(AudioClip clip, Transform t) {
		return PlaySnd(clip, t, false);
	}

	public AudioSource PlaySnd(AudioClip clip, bool loop) {
		return PlaySnd(clip, null, loop);
	}

	public AudioSource PlaySnd(AudioClip clip, Transform t, bool loop) {
		GameObject go = new GameObject("Snd " + clip.name);
		if (t != null) {
			go.transform.position = t.position;
		}
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		source.Play();
		if (!loop) {
			StartCoroutine(DestroyWhenDone(go, clip.length));
		}
		return source;
	}

	IEnumerator DestroyWhenDone(GameObject go, float length) {
		yield return new WaitForSeconds(length);
		Destroy(go);
	}
}
