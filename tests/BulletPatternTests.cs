// BulletPattern: aiming per wave, the spread across an angle, pulse add/multiply between waves,
// shot delay, and how the waves end.
using System.Collections.Generic;
using System.Linq;
using Selrelia.ObjectPooling;
using UnityEngine;
using Xunit;

public class BulletPatternTests
{
	/// <summary>
	/// Builds a one-pulse template with the given bullet count and spread angle and one second
	/// between waves. PulseMod is zero, so later waves repeat the first unless a test sets it.
	/// Bullets are tagged "t", the tag the controller tests retag.
	/// </summary>
	public static BulletPatternTemplate Pattern(float bullets, float across = 0f, int waves = 1, BulletPatternTemplate.BulletPatternAiming aiming = BulletPatternTemplate.BulletPatternAiming.Absolute)
	{
		BulletPatternTemplate t = ScriptableObject.CreateInstance<BulletPatternTemplate>();
		t.Pulse = new BulletPatternPulse(5f, 5f, 1f) { Bullets = bullets, AcrossAngle = across, WaveDelay = 1f };
		t.PulseMod = new BulletPatternPulse(0f, 0f, 0f);
		t.BulletTemplate = new BulletPatternBulletTemplate { Tag = "t" };
		t.Aiming = aiming;
		t.Waves = waves;
		return t;
	}

	// A danmaku enemy at the origin whose template fires the given patterns on every difficulty.
	public static Enemy Enemy(params BulletPatternTemplate[] patterns)
	{
		// The behaviour is Danmaku and the event list is empty, so each selector holds only its
		// one pattern.
		EnemyTemplate t = ScriptableObject.CreateInstance<EnemyTemplate>();
		t.EnemyBehaviour = EnemyBehaviour.Danmaku;
		t.BulletPatternTemplateSelections = patterns.Select(p =>
		{
			BulletPatternTemplateSelector s = new BulletPatternTemplateSelector();
			TestGame.Set(s, "_bulletPatterns", new[] { p, p, p, p });
			return s;
		}).ToList();
		t.BulletEventTemplateSelections = new List<BulletPatternEventSelector>();
		Enemy enemy = TestGame.Inert<Enemy>();
		TestGame.Set(enemy, "_renderer", enemy.gameObject.AddComponent<SpriteRenderer>());
		enemy.Setup(t, 1f, false);
		return enemy;
	}

	/// <summary>
	/// This is the shared pool of enemy bullets from the game config; tests count and read its
	/// ActiveItems to see what a wave fired.
	/// </summary>
	public static ObjectPool Bullets => ObjectPoolManager.GetPool(Game.Config.EnemyBullet);

	static float Angle(Component bullet)
	{
		// Atan2 gives degrees in -180 to 180. Rounding to whole degrees lets a computed 89.99997
		// compare equal to 90.
		Vector2 d = (Vector2)TestGame.Get(bullet, "_direction");
		return (float)System.Math.Round(Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
	}

	BulletPattern _pattern;
	EnemyBulletPatternController _controller;

	/// <summary>
	/// The order matters: the game starts, then a run, then the arena with the player at the given
	/// point (the origin by default), then the enemy. The pattern reuses that enemy's controller
	/// and is started before any tick.
	/// </summary>
	void Begin(BulletPatternTemplate template, Vector2 player = default)
	{
		TestGame.Start();
		TestGame.Run();
		TestGame.Arena(player);
		_controller = (EnemyBulletPatternController)TestGame.Get(Enemy(template), "_bulletPatternController");
		_pattern = new BulletPattern(template, _controller);
		_pattern.Start();
	}

	// The next wave: one tick builds it, the next fires it; returns the new bullets' angles.
	List<float> Wave()
	{
		// Counting first lets this wave's bullets be taken from the end of ActiveItems, leaving
		// earlier waves' bullets out.
		int before = Bullets.ActiveItems.Count;
		// One second covers the WaveDelay of 1 that Pattern sets.
		_pattern.Tick(1f);
		_pattern.Tick(0f);
		return Bullets.ActiveItems.Skip(before).Select(Angle).ToList();
	}

	static void MovePlayer(Vector2 to) => LevelManager.Current.Player.transform.position = to;

	[Theory]
	[InlineData(BulletPatternTemplate.BulletPatternAiming.Absolute, 0f, 0f)]
	[InlineData(BulletPatternTemplate.BulletPatternAiming.PlayerEachWave, 90f, 0f)]
	[InlineData(BulletPatternTemplate.BulletPatternAiming.PlayerFirstWave, 90f, 90f)]
	public void WavesAimAsTheirModeSays(BulletPatternTemplate.BulletPatternAiming aiming, float first, float second)
	{
		// With the player at (0, 5) the aim is 90 degrees; after the move to (5, 0) it is 0.
		// Absolute ignores the player and fires at 0 both times. PlayerEachWave re-aims to 0, and
		// PlayerFirstWave keeps the first wave's 90.
		Begin(Pattern(1f, waves: 2, aiming: aiming), new Vector2(0f, 5f));
		Assert.Equal(new[] { first }, Wave());
		MovePlayer(new Vector2(5f, 0f));
		Assert.Equal(new[] { second }, Wave());
	}

	[Fact]
	public void APlayerOnTheOriginGivesARandomDirectionAndOptionsFireFromTheOption()
	{
		// The player is left at the origin, on top of the enemy, so there is no direction to aim
		// at; only a unit length is checked.
		Begin(Pattern(1f, aiming: BulletPatternTemplate.BulletPatternAiming.PlayerEachWave));
		Wave();
		Vector2 d = (Vector2)TestGame.Get(Bullets.ActiveItems[0], "_direction");
		Assert.Equal(1f, d.magnitude, 3);

		// The option sits at (3, 0) and the owner at the origin, so the shot points at 180
		// degrees. It starts SpawnDistance 1 along that direction: 3 - 1 gives x = 2.
		BulletPatternTemplate options = Pattern(1f, aiming: BulletPatternTemplate.BulletPatternAiming.OptionAngle);
		options.UseOptions = true;
		options.SpawnDistance = 1f;
		Transform option = new GameObject("Option").transform;
		option.position = new Vector3(3f, 0f, 0f);
		// The owner's option list is replaced so the pattern has exactly this one option to fire
		// from.
		TestGame.Set(_controller.Owner, "_optionTransforms", new[] { option });
		_pattern = new BulletPattern(options, _controller);
		_pattern.Start();
		Assert.Equal(new[] { 180f }, Wave()); // from the option toward the owner
		Assert.Equal(new Vector3(2f, 0f, 0f), Bullets.ActiveItems.Last().transform.position);
	}

	/// <summary>
	/// The expected angles step by across / (n - 1) for a partial arc and by across / n for a full
	/// circle. For 90 degrees and 4 bullets that is steps of 30 from -45. For 360 and 4 it is steps
	/// of 90, so -180 and 180 never overlap. 1.2 bullets become 2, one at each edge.
	/// </summary>
	[Theory]
	[InlineData(90f, 4f, new[] { -45f, -15f, 15f, 45f })]
	[InlineData(360f, 4f, new[] { -180f, -90f, 0f, 90f })] // a full circle does not repeat its first bullet
	[InlineData(90f, 1f, new[] { 0f })]
	[InlineData(90f, 1.2f, new[] { -45f, 45f })]            // fractions round up
	public void BulletsSpreadEvenlyAcrossTheAngle(float across, float bullets, float[] angles)
	{
		Begin(Pattern(bullets, across));
		// A bullet pointing straight left can come out of Atan2 as 180 or -180, so 180 is folded
		// onto -180 before comparing.
		Assert.Equal(angles, Wave().Select(a => a == 180f ? -180f : a));
	}

	[Theory]
	[InlineData(BulletPatternTemplate.BulletPatternPulseLogic.Add, new[] { 2, 3, 4 })]
	[InlineData(BulletPatternTemplate.BulletPatternPulseLogic.Multiply, new[] { 2, 3, 6 })]
	public void LaterWavesChangeACopyOfThePulse(BulletPatternTemplate.BulletPatternPulseLogic logic, int[] counts)
	{
		// 1.5 bullets rounds up to 2. Add 1 gives 2.5 and 3.5, rounded to 3 and 4; Multiply 2
		// gives 3 and 6.
		BulletPatternTemplate t = Pattern(1.5f, waves: 3);
		t.PulseLogic = logic;
		t.PulseMod.Bullets = logic == BulletPatternTemplate.BulletPatternPulseLogic.Add ? 1f : 2f;
		Begin(t);
		Assert.Equal(counts, new[] { Wave().Count, Wave().Count, Wave().Count });
		// The template's own Pulse still holds 1.5, so the wave-to-wave changes land on a copy.
		Assert.Equal(1.5f, t.Pulse.Bullets);
	}

	[Fact]
	public void AShotDelayFiresOneBulletPerShot()
	{
		// Three bullets are spread over 20 degrees with half a second between shots. Tick(1)
		// passes the wave delay, then each half-second tick adds one bullet, so after i ticks i
		// bullets are active.
		BulletPatternTemplate t = Pattern(3f, 20f);
		t.Pulse.ShotDelay = 0.5f;
		Begin(t);
		_pattern.Tick(1f);
		for (int i = 1; i <= 3; i++)
		{
			_pattern.Tick(0.5f);
			Assert.Equal(i, Bullets.ActiveItems.Count);
		}
	}

	[Theory]
	[InlineData(2, false, 1, false)]
	[InlineData(-1, false, 0, true)] // endless waves go on
	[InlineData(-1, true, 0, false)] // until the game is over, which ends them unfinished
	public void WavesEndWithOneFinishSignal(int waves, bool gameOver, int finished, bool playing)
	{
		// With 2 waves the pattern ends after the second, and the controller counts one finish.
		// With -1 waves, five waves later it is still playing with no finish. If IsGameOver is set
		// after the third wave, the pattern stops without a finish being counted.
		Begin(Pattern(1f, waves: waves));
		for (int i = 0; i < 3; i++)
			Wave();
		// IsGameOver is set directly on the level manager; false leaves it as it was.
		TestGame.Set(LevelManager.Current, "IsGameOver", gameOver);
		Wave();
		Wave();
		Assert.Equal(finished, (int)TestGame.Get(_controller, "_finishedBulletPatterns"));
		Assert.Equal(playing, _pattern.IsPlaying);
	}
}
