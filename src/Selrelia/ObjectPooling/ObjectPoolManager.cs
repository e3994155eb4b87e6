/*
 * Keeps one static ObjectPool per prefab component, shared across the program. Awake records this
 * object's transform as the parent for pool containers and prewarms the inspector-listed prefabs.
 * Prewarm and GetPool create a pool lazily, each under its own container GameObject. OnDestroy
 * logs each pool's stats in debug builds, then empties the registry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Selrelia.ObjectPooling {
	[System.Serializable] public class ObjectPoolPrewarm { public MonoBehaviour Component; public int Count; }

	/// <summary>
	/// Manages the prefab pools. Prewarms and pools component types specified in Unity's inspector.
	/// </summary>
	public class ObjectPoolManager : MonoBehaviour {

		/// <summary>
		/// Keyed by prefab reference, so separate prefab assets get separate pools.
		/// </summary>
		static Dictionary<Component, ObjectPool> s_pools = new Dictionary<Component, ObjectPool>();
		static Transform s_parentTransform;

		[SerializeField] ObjectPoolPrewarm[] _prewarm = null;

		public void Awake() {
			s_parentTransform = transform;
			if (_prewarm != null && _prewarm.Length > 0) {
				for (int i = 0; i < _prewarm.Length; i++) {
					Prewarm(_prewarm[i].Component, _prewarm[i].Count);
				}
			}
		}

		/// <summary>
		/// Has no effect on a prefab that already has a pool, so a later count is ignored.
		/// </summary>
		public static void Prewarm(Component prefab, int count) {
			CreateObjectPoolIfNeeded(prefab, count);
		}

		public static ObjectPool GetPool(Component prefab) {
			// Creates the pool with no prewarm if it doesn't exist yet.
			CreateObjectPoolIfNeeded(prefab, 0);
			return s_pools[prefab];
		}

		private static void CreateObjectPoolIfNeeded(Component prefab, int prewarm) {
			if (s_pools.ContainsKey(prefab) == false) {
				var containerGO = new GameObject(prefab.name);
				// If this runs before Awake, the parent is still null and the container sits at
				// the scene root.
				containerGO.transform.parent = s_parentTransform;
				s_pools.Add(prefab, new ObjectPool(prefab, containerGO.transform, prewarm));
			}
		}

		// DEBUG
		private void OnDestroy() {
			if (Debug.isDebugBuild) {
				string state = "OnDestroy Object Pool Manager State:";
				state += "\n";
				foreach (var entry in s_pools) {
					state += entry.Value.ToString();
					state += "\n";
				}
				Debug.Log(state);
			}
			// Clearing the registry lets later lookups build fresh pools.
			s_pools.Clear();
		}
	}
}
