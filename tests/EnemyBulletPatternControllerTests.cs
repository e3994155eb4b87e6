// EnemyBulletPatternController: Passive (aggro builds, slower out of range) -> Warning -> Firing
// -> Finished (patterns and events all done) -> charge and stop, or back to Passive.
using System.Collections.Generic;
using Selrelia.ObjectPooling;
using UnityEngine;
using Xunit;

public class EnemyBulletPatternControllerTests
{
	Enemy _enemy;
	EnemyBulletPatternController _controller;

	string State => TestGame.Get(_controller, "_controllerState").ToString();

	void Begin(bool charge, BulletPatternEventTemplate bulletEvent = null, params BulletPatternTemplate[] patterns)
	{
		TestGame.Start();
		TestGame.Run();
		TestGame.Arena();
		_enemy = BulletPatternTests.Enemy(patterns);
		EnemyTemplate t = _enemy.EnemyTemplate;
		t.AggroTime = 1f;
		t.DelayBeforeFiring = 0.5f;
		t.IdealAggroRange = 4f;
		t.OutOfRangeAggroMod = 0.5f;
		t.ShouldChargeAfterFiring = charge;
		if (bulletEvent != null)
		{
			BulletPatternEventSelector selector = new BulletPatternEventSelector();
			TestGame.Set(selector, "_bulletPatterns", new[] { bulletEvent, bulletEvent, bulletEvent, bulletEvent });
			// The second selector has no event for any difficulty.
			t.BulletEventTemplateSelections = new List<BulletPatternEventSelector> { selector, new BulletPatternEventSelector() };
		}
		_enemy.transform.position = new Vector3(10f, 0f, 0f);
		_controller = new EnemyBulletPatternController(_enemy, t);
		Engine.Step(0.5f); // every Tick below advances half a second
	}

	void Ticks(int n)
	{
		for (int i = 0; i < n; i++)
			_controller.Tick();
	}

	[Theory]
	[InlineData(true, "Stopped", EnemyBehaviour.Charge)]
	[InlineData(false, "Passive", EnemyBehaviour.Danmaku)]
	public void AggroWarnsThenFiresThenChargesOrStartsOver(bool charge, string after, EnemyBehaviour behaviour)
	{
		Begin(charge, null, BulletPatternTests.Pattern(1f));
		Ticks(2); // out of range: a quarter second of aggro per tick
		Assert.Equal("Passive", State);
		_enemy.transform.position = new Vector3(4.4f, 0f, 0f); // inside range plus the 0.5 buffer
		Ticks(2);
		Assert.Equal("Warning", State);
		Assert.Equal(1, ObjectPoolManager.GetPool(Game.Config.EnemyWarningParticles).ActiveCount);
		Ticks(2);
		Assert.Equal("Firing", State);
		Ticks(3); // the wave is built, fired, then finished
		Assert.Equal("Finished", State);
		Assert.False(_controller.IsActive);
		Ticks(1);
		Assert.Equal(after, State);
		Assert.Equal(behaviour, (EnemyBehaviour)TestGame.Get(_enemy, "_enemyBehaviour"));
		if (!charge)
			Assert.Equal(1f, (float)TestGame.Get(_controller, "_aggroTimeRemaining"));
	}

	[Fact]
	public void EventsMustFireBeforeTheVolleyFinishesAndActOnTaggedBullets()
	{
		BulletPatternEventTemplate retag = ScriptableObject.CreateInstance<BulletPatternEventTemplate>();
		retag.TriggerTime = 2.5f;
		retag.BulletTag = "t";
		retag.DoChangeTag = true;
		retag.NewTag = "u";
		Begin(true, retag, BulletPatternTests.Pattern(2f, 10f));
		_controller.StartAtWarning();
		Ticks(2);
		Assert.Equal("Firing", State);
		Ticks(3);
		Assert.Equal("Firing", State); // the pattern is done, the event is not
		Ticks(2);
		Assert.Equal("Finished", State);
		Assert.All(BulletPatternTests.Bullets.ActiveItems, b => Assert.Equal("u", ((EnemyBullet)b).Tag));
	}

	[Fact]
	public void NoPatternsChargeAtOnceAndStopHoldsUntilRestarted()
	{
		Begin(false);
		Assert.Equal("Stopped", State);
		Assert.Equal(EnemyBehaviour.Charge, (EnemyBehaviour)TestGame.Get(_enemy, "_enemyBehaviour"));

		Begin(false, null, BulletPatternTests.Pattern(1f));
		_controller.StartAtWarning();
		Assert.True(_controller.IsActive);
		_controller.Stop();
		Ticks(10);
		Assert.Equal("Stopped", State);
	}
}
