// Stand-in for the Unity engine: application, resources, player prefs, WWW and the Android bridge.
// The Android bridge is a device stand-in: this machine is no Android device, so the activity it answers for is a
// copy with no genuine signature (its package info lists no signatures) whose nativeLibraryDir holds the blank
// libunity.so that the build puts beside this library. Calls made to the activity are recorded (EngineHost.AndroidCalls).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine {

	public class Application {
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string persistentDataPath {
			get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zombie-game")).FullName; }
		}
		public static void LoadLevel(int index) { EngineHost.LoadLevel(index); }
		public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }
		/// <summary>
		/// This only sets a flag that stops EngineHost.Run; Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }

		// writes a blank PNG of the screen's size at the end of the frame, as Unity does (on a device the file goes to persistentDataPath)
		public static void CaptureScreenshot(string filename) {
			EngineHost.frameEnd.Add(() => {
				int w = Screen.width, h = Screen.height;
				MemoryStream pixels = new MemoryStream();
				using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true)) z.Write(new byte[(w * 3 + 1) * h]);
				using (FileStream png = File.Create(Path.Combine(persistentDataPath, filename))) {
					png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
					Chunk(png, "IHDR", BigEndian(w).Concat(BigEndian(h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
					Chunk(png, "IDAT", pixels.ToArray());
					Chunk(png, "IEND", new byte[0]);
				}
			});
		}

		static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static void Chunk(Stream s, string type, byte[] data) {
			byte[] body = type.Select(c => (byte)c).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(BigEndian(data.Length));
			s.Write(body);
			s.Write(BigEndian((int)~crc));
		}
	}

	public class Resources {
		// the asset registered under that path, else a blank placeholder (the art is missing here)
		public static Object Load(string path) {
			if (!EngineHost.resources.TryGetValue(path, out Object asset)) EngineHost.resources[path] = asset = EngineHost.Prefab(path);
			return asset;
		}
	}

	public class PlayerPrefs {
		static Dictionary<string, string> prefs;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Prefs {
			get {
				if (prefs == null) {
					prefs = new Dictionary<string, string>();
					if (File.Exists(FilePath)) foreach (string line in File.ReadAllLines(FilePath)) prefs[line.Split('\t')[0]] = line.Substring(line.IndexOf('\t') + 1);
				}
				return prefs;
			}
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return HasKey(key) ? int.Parse(Prefs[key]) : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return HasKey(key) ? Prefs[key] : defaultValue; }
		public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }
		/// <summary>
		/// Newlines become spaces so each pref stays on one line of the file; Unity keeps the
		/// string as given.
		/// </summary>
		public static void SetString(string key, string value) { Prefs[key] = value.Replace('\n', ' '); }
		public static void Save() { File.WriteAllLines(FilePath, Prefs.Select(p => p.Key + "\t" + p.Value)); }
		public static void DeleteAll() { prefs = new Dictionary<string, string>(); File.Delete(FilePath); }
	}

	// reads file:// and jar:file://archive!/entry addresses; what can't be read gives no bytes
	public class WWW {
		public byte[] bytes { get; private set; }

		/// <summary>
		/// This reads at once, so bytes are ready on return; Unity's WWW loads in the background
		/// and also fetches http addresses, which give no bytes here.
		/// </summary>
		public WWW(string url) {
			bytes = new byte[0];
			try {
				if (url.StartsWith("jar:file://")) {
					string[] parts = url.Substring(11).Split("!/");
					using (ZipArchive zip = ZipFile.OpenRead(parts[0])) using (Stream s = zip.GetEntry(parts[1]).Open()) {
						MemoryStream m = new MemoryStream();
						s.CopyTo(m);
						bytes = m.ToArray();
					}
				} else if (url.StartsWith("file://")) bytes = File.ReadAllBytes(url.Substring(7));
			} catch (Exception) { }
		}
	}

	public class AndroidJavaObject {
		internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		internal readonly Dictionary<string, Func<object[], object>> methods = new Dictionary<string, Func<object[], object>>();

		public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) {
			EngineHost.AndroidCalls.Add(methodName + "(" + string.Join(", ", args) + ")");
			return methods.TryGetValue(methodName, out Func<object[], object> m) ? (ReturnType)m(args) : default(ReturnType);
		}
		public FieldType Get<FieldType>(string fieldName) { return (FieldType)fields[fieldName]; }
		public FieldType GetStatic<FieldType>(string fieldName) { return (FieldType)fields[fieldName]; }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) {
			if (className != "com.unity3d.player.UnityPlayer") return;
			AndroidJavaObject activity = new AndroidJavaObject(), appInfo = new AndroidJavaObject(), packageManager = new AndroidJavaObject(), packageInfo = new AndroidJavaObject();
			appInfo.fields["nativeLibraryDir"] = AppContext.BaseDirectory;
			packageInfo.fields["signatures"] = new AndroidJavaObject[0];
			packageManager.methods["getPackageInfo"] = args => packageInfo;
			activity.methods["getApplicationInfo"] = args => appInfo;
			activity.methods["getPackageManager"] = args => packageManager;
			activity.methods["getPackageName"] = args => "com.zombie.game";
			fields["currentActivity"] = activity;
		}
	}
}
