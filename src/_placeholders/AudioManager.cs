// PLACEHOLDER (delete when the real class is written)
using UnityEngine;
public class AudioManager : MonoBehaviour {
	public static AudioManager Instance { get { return null; } }
	public AudioSource PlaySnd(AudioClip clip) { return null; }
	public AudioSource PlaySnd(AudioClip clip, Transform t) { return null; }
	public AudioSource PlaySnd(AudioClip clip, Transform t, bool loop) { return null; }
	public AudioSource PlaySnd(AudioClip clip, bool loop) { return null; }
}
