// Stand-in for the Unity engine's devices: audio (no sound is made: a source plays for its clip's length),
// rendering (renderers, materials and cameras keep their state; nothing is drawn), GUI, screen and touch input.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class AudioClip : Object {
		public float length;
		public AudioClip(float length) { this.length = length; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		float playedTime;
		bool playing;

		public bool isPlaying { get { return playing && clip != null && (loop || playedTime < clip.length); } }
		public void Play() { playing = true; playedTime = 0; EngineHost.Played.Add(clip); }
		public void Stop() { playing = false; }
		internal override void EngineUpdate(float dt) { if (playing) playedTime += dt; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.Play();
			go.AddComponent<OneShot>();
		}

		sealed class OneShot : MonoBehaviour {
			void Update() { if (!GetComponent<AudioSource>().isPlaying) Destroy(gameObject); }
		}
	}

	public class Shader : Object {
		/// <summary>
		/// Unity returns null when no shader has the name; this stub returns a new Shader for any
		/// name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : default(Color); }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
	}

	public class Texture : Object {
		public int width { get; set; }
		public int height { get; set; }
		public Texture(int width, int height) { this.width = width; this.height = height; }
	}

	public class Renderer : Behaviour {
		Material mat;
		internal bool visible;
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
		/// <summary>
		/// Unity's renderer bounds enclose the drawn mesh; this stub uses a box the size of the
		/// object's world scale around its position.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		// OnBecameVisible/OnBecameInvisible when a renderer enters or leaves the main camera's view
		internal static void UpdateVisibility() {
			Camera cam = Camera.main;
			foreach (Renderer r in EngineHost.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Renderer>()).ToArray()) {
				bool now = r.enabled && r.awoken && cam != null && cam.Sees(r.bounds);
				if (now == r.visible) continue;
				r.visible = now;
				r.gameObject.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public class GUITexture : Behaviour {
		public Texture texture { get; set; }
		public Color color { get; set; }
		public Rect pixelInset { get; set; }
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60f;

		public static Camera main {
			get {
				return EngineHost.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		public Ray ScreenPointToRay(Vector3 position) {
			float tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * tan * aspect, (position.y / Screen.height * 2f - 1f) * tan, 1f);
			return new Ray(transform.position, transform.TransformDirection(local));
		}

		internal bool Sees(Bounds b) {
			Vector3 p = Quaternion.Inverse(transform.rotation) * (b.center - transform.position);
			float tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float r = b.extents.magnitude, aspect = (float)Screen.width / Screen.height;
			return p.z + r > 0.3f && Mathf.Abs(p.x) <= p.z * tan * aspect + r && Mathf.Abs(p.y) <= p.z * tan + r;
		}
	}

	public class Screen {
		/// <summary>
		/// Unity reports the real screen or window size; this stub always gives 960 by 640.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
	}

	public class GUI {
		// true in the OnGUI pass where a touch begins inside the button (GUI y runs down from the top)
		public static bool Button(Rect position, string text) {
			return EngineHost.touches.Any(t => t.phase == TouchPhase.Began && position.Contains(new Vector2(t.position.x, Screen.height - t.position.y)));
		}
		public static void DrawTexture(Rect position, Texture image) {
			EngineHost.Drawn.Add(new KeyValuePair<Rect, Texture>(position, image));
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public class Input {
		public static int touchCount { get { return EngineHost.touches.Count; } }
		public static Touch GetTouch(int index) { return EngineHost.touches[index]; }
	}
}
