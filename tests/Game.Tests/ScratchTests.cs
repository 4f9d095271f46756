using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests {
	readonly ITestOutputHelper o;
	public ScratchTests(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Zombie() {
		var t = new EnemyTests();
		EngineHost.Reset();
		EnemyController z = null;
		EngineHost.BuildScene(() => { t.Level(0); z = t.Zombie(new GameObject("Zombie"), 25); z.doEnter = true; z.enter = new[]{new AnimationClip("rise",1)}; z.attack2 = new[]{new AnimationClip("jump",1)}; z.attack2Range = 30; z.attackRange = 1; });
		EngineHost.Run(1);
		t.player.transform.position = new Vector3(0, 1, 12);
		for (int i = 0; i < 600; i++) {
			EngineHost.Step();
			if (i == 4000) z.SendMessage("OnHit", new RayAndHit(new Ray(), new RaycastHit(), 10, 0), SendMessageOptions.DontRequireReceiver);
			if (i % 5 == 0) o.WriteLine($"{Time.time:F2} {z.state} pos={z.transform.position} mc={z.GetComponent<EnemyMoveController>().currentSpeed:F2} ph={t.playerHealth.health}");
		}
		foreach (var e in EngineHost.Errors) o.WriteLine(e.ToString());
	}
}
