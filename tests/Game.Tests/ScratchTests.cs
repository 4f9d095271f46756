using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests {
	readonly ITestOutputHelper o;
	public ScratchTests(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Dog() {
		var t = new EnemyTests();
		EngineHost.Reset();
		ZombieDogController d = null;
		EngineHost.BuildScene(() => {
			t.Level(0);
			GameObject g = EnemyTests.Body(new GameObject("Dog"), 45);
			d = g.AddComponent<ZombieDogController>();
			d.myRenderer = g.renderer;
			d.doEnter = true;
			d.idle = EnemyTests.A("idle");
			d.walk = EnemyTests.A("walk");
			d.enter = EnemyTests.A("howl");
			d.attack = EnemyTests.A("bite");
			d.gethitFront = EnemyTests.A("yelp");
			d.deathFront = EnemyTests.A("die");
			d.attackHitbox = new[] { EnemyTests.Hitbox(g) };
			d.attackJump = 0.3f; d.moveSpeed = 6;
			d.items = new[] { t.bone };
		});
		EngineHost.Run(1);
		t.player.transform.position = new Vector3(0, 1, 32);
		for (int i = 0; i < 300; i++) {
			EngineHost.Step();
			if (i % 5 == 0) o.WriteLine($"{Time.time:F2} {d.state} pos={d.transform.position} mc={d.GetComponent<EnemyMoveController>().currentSpeed:F2} ph={t.playerHealth.health}");
		}
		foreach (var e in EngineHost.Errors) o.WriteLine(e.ToString());
	}
}
