// ObjectPool and ObjectPoolManager: growth when empty, returns, and one pool per prefab.
using Selrelia.ObjectPooling;
using UnityEngine;
using Xunit;

public class ObjectPoolTests
{
	static SpriteRenderer Prefab(string name) => Engine.CreatePrefab(name).AddComponent<SpriteRenderer>();

	[Fact]
	public void PoolGrowsWhenEmptyAndReusesReturnedCopies()
	{
		TestGame.Start();
		Transform container = new GameObject("Container").transform;
		ObjectPool pool = new ObjectPool(Prefab("Dot"), container, 2);
		Assert.Equal(2, container.childCount);

		SpriteRenderer a = pool.Get<SpriteRenderer>(), b = pool.Get<SpriteRenderer>(), c = pool.Get<SpriteRenderer>();
		Assert.Equal(3, container.childCount);
		Assert.Equal(3, pool.ActiveCount);
		Assert.False(c.gameObject.activeSelf); // the caller activates it
		Assert.Equal(new[] { a, b, c }, pool.ActiveItems);

		b.gameObject.SetActive(true);
		pool.Return(b);
		Assert.False(b.gameObject.activeSelf);
		Assert.Equal(new[] { a, c }, pool.ActiveItems);
		Assert.Same(b, pool.Get<SpriteRenderer>());
		Assert.Equal(3, container.childCount);
	}

	[Fact]
	public void ManagerKeepsOnePoolPerPrefabAndPrewarmsOnlyOnce()
	{
		TestGame.Start();
		SpriteRenderer prefab = Prefab("Warm");
		ObjectPoolManager.Prewarm(prefab, 3);
		ObjectPoolManager.Prewarm(prefab, 5);
		ObjectPool pool = ObjectPoolManager.GetPool(prefab);
		Assert.Same(pool, ObjectPoolManager.GetPool(prefab));
		Assert.Equal(3, pool.Get<SpriteRenderer>().transform.parent.childCount);

		ObjectPool cold = ObjectPoolManager.GetPool(Prefab("Cold"));
		Assert.NotSame(pool, cold);
		Assert.Equal(1, cold.Get<SpriteRenderer>().transform.parent.childCount);
	}
}
