// Stand-in for the Unity engine: legacy Animation. Clips have a name, a length and a wrap mode; states advance
// each frame with Unity's meaning (a Once clip stops and rewinds at its end; Loop and ClampForever keep playing).
// A clip that the art would hold and that is missing here is a blank placeholder clip of one second.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend, Additive }

	public class AnimationClip : Object {
		public float length;
		public WrapMode wrapMode;
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState {
		internal AnimationClip clip;
		internal bool playing;
		public string name { get { return clip.name; } }
		public int layer { get; set; }
		public float weight { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0; } }
		public bool enabled { get { return playing; } set { playing = value; } }
		/// <summary>
		/// Unity limits the state to the given transform and its children; this stub ignores the
		/// call, so the state is not restricted.
		/// </summary>
		public void AddMixingTransform(Transform mix) { }
	}

	public class Animation : Behaviour {
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		[SerializeField] AnimationClip defaultClip;
		[SerializeField] WrapMode defaultWrap;
		public bool playAutomatically = true;
		Dictionary<string, AnimationState> states;

		public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; } }
		public WrapMode wrapMode { get { return defaultWrap; } set { defaultWrap = value; foreach (AnimationState s in States.Values) s.wrapMode = value; } }

		public void AddClip(AnimationClip newClip, string newName) {
			AnimationClip named = newClip.name == newName ? newClip : new AnimationClip(newName, newClip.length) { wrapMode = newClip.wrapMode };
			clips.Add(named);
			if (defaultClip == null) defaultClip = named;
			if (states != null) states[newName] = NewState(named);
		}

		Dictionary<string, AnimationState> States {
			get {
				if (states == null) states = clips.ToDictionary(c => c.name, NewState);
				return states;
			}
		}

		AnimationState NewState(AnimationClip c) {
			return new AnimationState { clip = c, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : defaultWrap };
		}

		public AnimationState this[string name] {
			get {
				if (!States.TryGetValue(name, out AnimationState state)) {
					AnimationClip blank = new AnimationClip(name, 1f);
					clips.Add(blank);
					states[name] = state = NewState(blank);
				}
				return state;
			}
		}

		public bool isPlaying { get { return States.Values.Any(s => s.playing); } }
		public bool IsPlaying(string name) { return name != null && States.TryGetValue(name, out AnimationState s) && s.playing; }

		public bool Play() { return defaultClip != null && Play(defaultClip.name); }
		public bool Play(string animation) {
			AnimationState state = this[animation];
			foreach (AnimationState s in States.Values) if (s != state && s.layer == state.layer) { s.playing = false; s.time = 0; }
			state.playing = true;
			state.weight = 1f;
			return true;
		}
		/// <summary>
		/// Unity's CrossFade fades the new state in over fadeLength (0.3 s when not given) while
		/// fading the others out; in this stub both overloads switch at once through Play, and
		/// fadeLength is ignored.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop() { foreach (AnimationState s in States.Values) { s.playing = false; s.time = 0; } }
		public void Stop(string name) { if (name == null) return; AnimationState s = this[name]; s.playing = false; s.time = 0; }
		public void Rewind() { foreach (AnimationState s in States.Values) s.time = 0; }
		public void Rewind(string name) { this[name].time = 0; }
		/// <summary>
		/// Unity keeps the layer's animations in step; this stub does nothing.
		/// </summary>
		public void SyncLayer(int layer) { }

		void Start() {
			if (playAutomatically && defaultClip != null) Play();
		}

		internal override void EngineUpdate(float dt) {
			if (!enabled) return;
			foreach (AnimationState s in States.Values.Where(s => s.playing)) {
				s.time += dt * s.speed;
				WrapMode mode = s.wrapMode == WrapMode.Default ? defaultWrap : s.wrapMode;
				if ((mode == WrapMode.Once || mode == WrapMode.Default) && s.time >= s.length) { s.playing = false; s.time = 0; }
			}
		}
	}
}
