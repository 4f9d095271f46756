using System.Linq;
using UnityEngine;
using Xunit;

public class CoreTests {
	class Catcher : MonoBehaviour {
		public int bones, hits;
		public RayAndHit got;
		void OnBone(int n) { bones += n; }
		void OnGotHit(RayAndHit h) { hits++; got = h; }
	}

	static T Add<T>(string name, Transform parent = null) where T : Component {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	static void Set(object o, string field, object value) {
		o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value);
	}

	static GameManager Manager() {
		return Add<GameManager>("GameManager");
	}

	[Fact]
	public void Logo_FadesSecondTextureInAndOut_ThenLoadsLevel1() {
		EngineHost.Reset();
		bool loaded = false;
		EngineHost.RegisterLevel(1, "menu", () => loaded = true);
		Texture[] texs = { new Texture(10, 4), new Texture(20, 8) };
		GUITexture gt = null;
		EngineHost.BuildScene(() => {
			gt = Add<GUITexture>("Logo");
			Logo logo = gt.gameObject.AddComponent<Logo>();
			logo.logo = gt;
			logo.texs = texs;
		});
		EngineHost.Run(1.9f);
		Assert.Same(texs[1], gt.texture);
		Assert.True(gt.color.a > 0.5f);
		Assert.Equal(new Rect(160, 192, 640, 256), gt.pixelInset);
		EngineHost.Run(2f);
		Assert.True(gt.color.a < 0.1f);
		Assert.False(loaded);
		EngineHost.Run(0.2f);
		Assert.True(loaded);
		Assert.Equal(1, EngineHost.LoadedLevel);
	}

	[Fact]
	public void AntiPiracy_FindsNonGenuineCopy_ShowsLabel_QuitsThreeSecondsLater() {
		EngineHost.Reset();
		GameObject label = null;
		EngineHost.BuildScene(() => {
			label = new GameObject("LabelOfPri");
			label.active = false;
			Add<ProtectCheck>("Protect").gameObject.AddComponent<test>().LabelOfPri = label;
		});
		EngineHost.Run(0.5f);
		Assert.True(label.active);
		EngineHost.Run(2.3f);
		Assert.False(EngineHost.QuitRequested);
		EngineHost.Run(0.5f);
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void GUI_91_DrawsCentredNearTop_EveryPass_AndSurvivesLevelLoad() {
		EngineHost.Reset();
		EngineHost.RegisterLevel(1, "next", () => { });
		Texture tex = new Texture(460, 120);
		EngineHost.BuildScene(() => Add<GUI_91>("91").Gui_91 = tex);
		EngineHost.Step();
		Application.LoadLevel(1);
		EngineHost.Step();
		EngineHost.Step();
		var drawn = EngineHost.Drawn.Single();
		Assert.Same(tex, drawn.Value);
		Assert.Equal(new Rect(384, 42, 184, 64), drawn.Key);
	}

	[Fact]
	public void ONGUIS_ButtonTakesScreenshotAndSharesOnWeibo_AndSurvivesLevelLoad() {
		EngineHost.Reset();
		EngineHost.RegisterLevel(1, "next", () => { });
		EngineHost.BuildScene(() => Add<ONGUIS>("share"));
		EngineHost.Step();
		Application.LoadLevel(1);
		EngineHost.Step();
		EngineHost.TouchDown(0, new Vector2(100, 540));
		EngineHost.Step();
		EngineHost.TouchUp(0);
		EngineHost.Step();
		Assert.Equal(new[] { "ShareWeiBo(" + Application.persistentDataPath + ")" }, EngineHost.AndroidCalls);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "Screenshot.png")));
	}
}
