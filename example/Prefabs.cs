// The prefabs, made in code as Unity's editor would have saved them (Engine.CreatePrefab: assets in no
// scene). Art and sounds are blank placeholders named after their role.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// A registry of prefab roots keyed by name; the scene builders and Assets.Resolve look prefabs up
/// here.
/// </summary>
public static class Prefabs
{
	static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

	public static GameObject Get(string name)
	{
		// Both a null name and an unknown name give null.
		return name != null && s_prefabs.TryGetValue(name, out GameObject prefab) ? prefab : null;
	}

	public static T Get<T>(string name) where T : Component
	{
		// The name must already be registered, since the GameObject is used without a null check.
		return Get(name).GetComponent<T>();
	}

	public static void Add(GameObject prefab)
	{
		// A second prefab with the same name replaces the first under that key.
		s_prefabs[prefab.name] = prefab;
	}

	/// <summary>
	/// Order matters here. Enemies must run before Events, which looks up EnemyFairy. In Cards, the
	/// CardComponent and CardBridge roots are made before CardView looks them up. Assets.Get calls
	/// in Abilities and Events need Assets.Create to have run already.
	/// </summary>
	public static void Build()
	{
		TitlePrefabs.Build();

		// While the flag is set, every Parts builder makes prefab parts through
		// Engine.CreatePrefab instead of scene objects. It is cleared once the last builder
		// returns.
		Parts.Prefab = true;
		Player();
		Abilities();
		Shots();
		Enemies();
		Pickups();
		Effects();
		Cards();
		Events();
		Screens();
		Parts.Prefab = false;
	}

	// A new prefab root, registered under its name.
	static GameObject Root(string name)
	{
		GameObject go = Engine.CreatePrefab(name);
		Add(go);
		return go;
	}

	static T Root<T>(string name) where T : Component
	{
		// Build.Add gives the serializer defaults only when T is not an engine type, so a
		// ParticleSystem root gets none.
		return global::Build.Add<T>(Root(name));
	}

	static void Set(object target, string field, object value)
	{
		global::Build.Set(target, field, value);
	}

	static void Player()
	{
		PlayerController player = Root<PlayerController>("Player");
		Parts.Sprite("Art", player.transform, "PatchouliSprite");
	}

	static void Abilities()
	{
		// The three bullet abilities share one shape and differ only in name, bullet template and
		// targeting.
		BulletAbility("AbilityBullet", "PlayerBullet", PlayerAttackTargetting.AimDirection);
		BulletAbility("AbilityHoming", "HomingBullet", PlayerAttackTargetting.NearestTarget);
		BulletAbility("AbilityZone", "ZoneBullet", PlayerAttackTargetting.AimDirection);

		// The projectile is a prefab root of its own, registered as OrbitProjectile, and the orbit
		// refers to it.
		ParticleSystem projectile = Root<ParticleSystem>("OrbitProjectile");
		PlayerAbilityOrbit orbit = Root<PlayerAbilityOrbit>("AbilityOrbit");
		// Spacing of 120 with a distance of 3 is the setup for projectiles spread around a circle
		// of radius 3.
		Set(orbit, "_orbitSpacingAngle", 120f);
		Set(orbit, "_orbitDistance", 3f);
		Set(orbit, "_projectilePrefab", projectile);

		PlayerAbilityArea area = Root<PlayerAbilityArea>("AbilityArea");
		Set(area, "_particles", Parts.Add<ParticleSystem>("AreaParticles", area.transform));
	}

	static void BulletAbility(string name, string bullet, PlayerAttackTargetting targetting)
	{
		PlayerAbilityBullet ability = Root<PlayerAbilityBullet>(name);
		Set(ability, "_muzzle", Parts.Add<ParticleSystem>("Muzzle", ability.transform));
		// The ShotSettings instance is stored as given, so any field the initializer leaves out
		// keeps its plain constructor value. The template is the same object that Assets.Fill
		// populates later, so its fields are set by the time they are read.
		Set(ability, "_shotSettings", new PlayerAbilityBullet.ShotSettings { BulletTemplate = Assets.Get<BulletTemplate>(bullet) });
		Set(ability, "_targetting", targetting);
	}

	static void Shots()
	{
		Bullet bullet = Root<Bullet>("Bullet");
		Set(bullet, "_renderer", Parts.Sprite("Art", bullet.transform, "PlayerBulletSprite"));
		Set(bullet, "_mainParticles", Parts.Add<ParticleSystem>("Trail", bullet.transform));

		EnemyBullet enemyBullet = Root<EnemyBullet>("EnemyBullet");
		// Unlike the player bullet, the enemy bullet's renderer sits on its root, not on a child
		// Art object.
		Set(enemyBullet, "_renderer", enemyBullet.gameObject.AddComponent<SpriteRenderer>());
	}

	static void Enemies()
	{
		// NewEnemy adds the RepulsionEntity last, so it can be fetched straight from its result.
		RepulsionEntity fairy = NewEnemy(Root("EnemyFairy"), 1).GetComponent<RepulsionEntity>();
		fairy.CanBeRepulsed = true;
		fairy.CanRepulseOthers = true;
		// The boss gets three option points and then the sword; Marisa gets none.
		Enemy boss = NewEnemy(Root("EnemyBoss"), 3);
		Sword(boss.gameObject);
		NewEnemy(Root("EnemyMarisa"), 0);
	}

	// An enemy on go: art with an Animator, option points, the debuff display with its three particle
	// systems, and the repulsion entity.
	static Enemy NewEnemy(GameObject go, int options)
	{
		Enemy enemy = global::Build.Add<Enemy>(go);
		// The sprite takes the object's name, for example EnemyFairy gives EnemyFairySprite.
		SpriteRenderer art = Parts.Sprite("Art", go.transform, go.name + "Sprite");
		art.gameObject.AddComponent<Animator>();
		Set(enemy, "_renderer", art);

		// With zero options the array is empty, and the empty array is still assigned.
		var points = new Transform[options];
		for (int i = 0; i < options; i++)
		{
			points[i] = Parts.Object("Option" + i, go.transform).transform;
			// Points are spaced 2 apart and centred on x 0 at height 1.5. For three options, i =
			// 0, 1, 2 gives x = -2, 0, 2; one option gives x = 0.
			points[i].localPosition = new Vector3((i - (options - 1) * 0.5f) * 2f, 1.5f, 0f);
		}
		Set(enemy, "_optionTransforms", points);

		// The debuff display is a child part holding the three particle systems as its own
		// children.
		EnemyDebuffDisplay debuffs = Parts.Add<EnemyDebuffDisplay>("Debuffs", go.transform);
		Set(debuffs, "_frostParticles", Parts.Add<ParticleSystem>("Frost", debuffs.transform));
		Set(debuffs, "_burnParticles", Parts.Add<ParticleSystem>("Burn", debuffs.transform));
		Set(debuffs, "_poisonParticles", Parts.Add<ParticleSystem>("Poison", debuffs.transform));
		Set(enemy, "_enemyDebuffDisplay", debuffs);

		global::Build.Add<RepulsionEntity>(go);
		return enemy;
	}

	static void Sword(GameObject boss)
	{
		FlandreSword sword = global::Build.Add<FlandreSword>(boss);
		// The blade is a child of the pivot, so turning the pivot swings the blade around the
		// boss.
		Transform pivot = Parts.Object("SwordPivot", boss.transform).transform;
		SpriteRenderer blade = Parts.Sprite("Blade", pivot, "FlandreSwordSprite");
		Set(sword, "_spriteRenderer", blade);
		Set(sword, "_blade", blade.transform);
		Set(sword, "_pivotPoint", pivot);
		// The blade's y scale goes from 0 to 8 while x and z stay at 1.
		Set(sword, "_startingScale", new Vector3(1f, 0f, 1f));
		Set(sword, "_endingScale", new Vector3(1f, 8f, 1f));
		Set(sword, "_extendDuration", 0.5f);
		Set(sword, "_spinDuration", 2f);
		Set(sword, "_spinSpeed", 180f);
	}

	static void Pickups()
	{
		foreach (string name in new[] { "ExperienceItem", "GoldItem", "BookItem" })
			Parts.Sprite("Art", Root<ExperienceItem>(name).transform, name + "Sprite");
	}

	static void Effects()
	{
		foreach (string name in new[] { "EnemyWarningParticles", "EnemyPopParticles", "EnemyScreenClearParticles", "LevelUpParticles" })
			Parts.Add<ParticleSystem>("Particles", Root<RepoolAfterDelay>(name).transform);

		Root<ParticleSystem>("OwnerParticles");

		DamageNumber number = Root<DamageNumber>("DamageNumber");
		// DamageNumber uses the world-space TextMeshPro, while Parts.Text builds TextMeshProUGUI
		// for UI.
		Set(number, "_text", number.gameObject.AddComponent<TextMeshPro>());
	}

	static void Cards()
	{
		// Both roots get the same card cell build; CardView stores the bridge's CardComponent as
		// its _bridgeContainer.
		Card(Root("CardComponent"));
		Card(Root("CardBridge"));

		CardView view = Root<CardView>("CardView");
		Transform rotation = Parts.Object("Rotation", view.transform).transform;
		Set(view, "_rotationTransform", rotation);
		Set(view, "_componentContainer", Parts.Object("Components", rotation).transform);
		Set(view, "_cardIcon", Parts.Image("Icon", rotation));
		Set(view, "_componentPrefab", Get<CardComponent>("CardComponent"));
		Set(view, "_bridgeContainer", Get<CardComponent>("CardBridge"));
		Set(view, "_sfxUp", Parts.Blank<AudioClip>("SfxCardUp"));
		Set(view, "_sfxDown", Parts.Blank<AudioClip>("SfxCardDown"));
	}

	// A card cell: shadow, outer and inner frame images.
	public static CardComponent Card(GameObject go)
	{
		// This is public so the game scene can build the same card cell on its own scene objects.
		CardComponent card = global::Build.Add<CardComponent>(go);
		card._shadow = Parts.Image("Shadow", go.transform);
		card._outerImage = Parts.Image("Outer", go.transform);
		card._innerImage = Parts.Image("Inner", go.transform);
		return card;
	}

	static void Events()
	{
		GameEventWarningUI warning = Root<GameEventWarningUI>("GameEventWarningUI");
		Set(warning, "_frameTransform", Parts.Image("Frame", warning.transform).transform);
		Set(warning, "_warningClip", Parts.Blank<AudioClip>("SfxWarning"));

		GameEventMarisaFlyby flyby = Root<GameEventMarisaFlyby>("GameEventMarisaFlyby");
		// The one warning prefab is shared by the flyby and the sine wave events.
		Set(flyby, "_warningPrefab", warning);
		// This enemy is a nested part of the flyby prefab, not a registered prefab, so Prefabs.Get
		// cannot find it by name.
		Set(flyby, "_marisaFlyby", NewEnemy(Parts.Object("MarisaFlyby", flyby.transform), 0));
		Set(flyby, "_marisaFlybyTemplate", Assets.Get<EnemyTemplate>("MarisaFlyby"));
		Set(flyby, "_beam", Parts.Add<LineRenderer>("Beam", flyby.transform));
		Set(flyby, "_warningParticles", Parts.Add<ParticleSystem>("WarningParticles", flyby.transform));
		Set(flyby, "_laserParticles", Parts.Add<ParticleSystem>("LaserParticles", flyby.transform));
		AudioSource spark = Parts.Add<AudioSource>("MasterSpark", flyby.transform);
		// The clip is set on the AudioSource itself, and the event holds the source.
		spark.clip = Parts.Blank<AudioClip>("SfxMasterSpark");
		Set(flyby, "_masterSparkSfx", spark);

		GameEventSineWave sine = Root<GameEventSineWave>("GameEventSineWave");
		Set(sine, "_warningPrefab", warning);
		// EnemyFairy is registered by Enemies, which Build runs before Events.
		Set(sine, "_enemyPrefab", Get<Enemy>("EnemyFairy"));
		Set(sine, "_enemyTemplate", Assets.Get<EnemyTemplate>("SineFairy"));
		Set(sine, "_spawns", 5);
		Set(sine, "_spawnSpacing", 2f);
		Set(sine, "_positionY", new[] { 5f });

		// This field name has no leading underscore, and Build.Set needs the exact spelling.
		Set(Root<ExtraSpawner>("ExtraSpawner"), "enemyTemplate", Assets.Get<EnemyTemplate>("Fairy"));

		RemiliaEventHack remilia = Root<RemiliaEventHack>("RemiliaEventHack");
		Set(remilia, "_template", new BulletPatternBulletTemplate { Art = Parts.Blank<Sprite>("RemiliaBulletSprite"), CollisionRadius = 0.5f });
		Set(remilia, "_pulse", new BulletPatternPulse(2f, 6f, 1f));
		Set(remilia, "_frequency", 0.5f);
		Set(remilia, "_minAliveTime", 1f);
		Set(remilia, "_maxAliveTime", 3f);
		Set(remilia, "_tag", "remi");
		Set(remilia, "_clearTag", true);
	}

	// The prefabs the game scene's UI instantiates.
	static void Screens()
	{
		BoardHighlight tile = Root<BoardHighlight>("BoardHighlight");
		// RectTransform and Image are added after Build.Add; the highlight child is a second
		// Image.
		tile.gameObject.AddComponent<RectTransform>();
		tile.gameObject.AddComponent<Image>();
		Set(tile, "_highlight", Parts.Image("Highlight", tile.transform));

		UpgradeShopElementUI element = Root<UpgradeShopElementUI>("UpgradeShopElement");
		Set(element, "_background", Parts.Image("Background", element.transform));
		Set(element, "_itemTitle", Parts.Text("Title", element.transform));
		Set(element, "_itemPositionTransform", Parts.Object("ItemPosition", element.transform).transform);

		ChipTooltipStatsRowUI row = Root<ChipTooltipStatsRowUI>("ChipTooltipStatsRow");
		Set(row, "_statistic", Parts.Text("Statistic", row.transform));
		Set(row, "_levelValue", Parts.Text("LevelValue", row.transform));
		Set(row, "_bonus", Parts.Text("Bonus", row.transform));

		StatisticsGraph graph = Root<StatisticsGraph>("StatisticsGraph");
		Set(graph, "_lineRenderer", Parts.Add<LineRenderer>("Line", graph.transform));
		Set(graph, "_camera", Parts.Add<Camera>("GraphCamera", graph.transform));
		Set(graph, "_renderTexture", Parts.Blank<RenderTexture>("DamageGraphTexture"));
		// The list holds five colours, in the order given.
		Set(graph, "_colors", new List<Color> { Color.red, Color.green, new Color(0f, 0f, 1f), Color.yellow, Color.magenta });
		Set(graph, "_dimensions", new Vector3(16f, 9f, 0f));
		Set(graph, "_inactiveColor", new Color(0.5f, 0.5f, 0.5f));

		DamageGraphKeyUI key = Root<DamageGraphKeyUI>("DamageGraphKey");
		Set(key, "_icon", Parts.Image("Icon", key.transform));
		Set(key, "_header", Parts.Text("Header", key.transform));

		// These three are bare prefabs holding only an Image; the scene reads the two life prefabs
		// through Prefabs.Get<Image>.
		Root("BossLife").AddComponent<Image>();
		Root("LifeHealthy").AddComponent<Image>();
		Root("LifeDamaged").AddComponent<Image>();
	}
}

// Small builders shared by the game prefabs and the game scene: each makes a part of the prefab being
// built while Prefab is true, else a scene object.
public static class Parts
{
	/// <summary>
	/// Only Prefabs.Build sets and clears this flag. While it is false, the same builders make
	/// scene objects.
	/// </summary>
	public static bool Prefab;

	public static GameObject Object(string name, Transform parent = null)
	{
		// Both branches hang the new object under parent when a parent is given.
		return Prefab ? Engine.CreatePrefab(name, parent) : global::Build.Object(name, parent);
	}

	// AddComponent with the defaults Unity's serializer gives a script (Build.Add).
	public static T Add<T>(string name, Transform parent) where T : Component
	{
		return global::Build.Add<T>(Object(name, parent));
	}

	public static T Blank<T>(string name) where T : Object
	{
		// The true argument lets Activator use a non-public constructor. Each call makes a new
		// object, unlike Assets.Resolve, which keeps one placeholder per type and name.
		T blank = (T)Activator.CreateInstance(typeof(T), true);
		blank.name = name;
		return blank;
	}

	public static SpriteRenderer Sprite(string name, Transform parent, string sprite)
	{
		SpriteRenderer renderer = Add<SpriteRenderer>(name, parent);
		// The sprite is a fresh blank named after the given sprite name, not after the renderer's
		// object.
		renderer.sprite = Blank<Sprite>(sprite);
		return renderer;
	}

	public static Image Image(string name, Transform parent)
	{
		GameObject go = Object(name, parent);
		// The RectTransform is added before the Image, so the object is a UI rect when the Image
		// is added.
		go.AddComponent<RectTransform>();
		return go.AddComponent<Image>();
	}

	public static TMP_Text Text(string name, Transform parent, string text = "")
	{
		GameObject go = Object(name, parent);
		go.AddComponent<RectTransform>();
		// The UGUI text component is returned as TMP_Text, the type the UI fields use.
		TMP_Text label = go.AddComponent<TextMeshProUGUI>();
		label.text = text;
		return label;
	}
}
