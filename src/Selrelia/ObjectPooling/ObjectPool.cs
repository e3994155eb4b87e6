/*
 * Reuses inactive instances of a single prefab component. Idle instances sit disabled in a queue
 * under a container transform. Get hands one out and instantiates one more when the queue is
 * empty. Return disables an instance and queues it again. Peak active count and prewarm size are
 * kept only for the ToString report.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Selrelia.ObjectPooling {
	public class ObjectPool {
		public int ActiveCount { get; private set; }
		public List<Component> ActiveItems { get; private set; }
		private int TotalItemCount => _queue.Count + ActiveCount;

		private Component _prefab;
		private Transform _container;

		private Queue<Component> _queue = new Queue<Component>();

		private int _statMaxActiveCount;
		private int _statPrewarmedCount;

		public ObjectPool(Component prefab, Transform container, int prewarm) {
			_prefab = prefab;
			_container = container;

			AddObjects(prewarm);

			ActiveItems = new List<Component>();
			_statPrewarmedCount = prewarm;
		}

		/// <summary>
		/// Returns the instance still inactive, so the caller must activate and place it. The cast
		/// throws if the prefab's component is not a T.
		/// </summary>
		public T Get<T>() where T : Component {
			if (_queue.Count == 0) {
				AddObjects(1);
			}

			ActiveCount++;
			// Peak usage, compared against the prewarm count in ToString.
			_statMaxActiveCount = Mathf.Max(_statMaxActiveCount, ActiveCount);

			Component newObject = _queue.Dequeue();
			ActiveItems.Add(newObject);
			return (T)newObject;
		}

		public void Return(Component objectToReturn) {
			ActiveCount--;
			ActiveItems.Remove(objectToReturn);
			objectToReturn.gameObject.SetActive(false);
			_queue.Enqueue(objectToReturn);
		}


		/// <summary>
		/// New instances start disabled and parented under the container, matching the state Return
		/// leaves them in.
		/// </summary>
		private void AddObjects(int count) {
			for (int i = 0; i < count; i++) {
				var newObject = Object.Instantiate(_prefab);
				_queue.Enqueue(newObject);
				newObject.gameObject.SetActive(false);
				newObject.transform.SetParent(_container);
			}
		}

		public override string ToString() {
			// Yellow text flags pools that needed more than they were prewarmed with. For example,
			// prewarm 10 and peak 12 gives yellow.
			if (_statPrewarmedCount > 0) {
				if (_statPrewarmedCount < _statMaxActiveCount) {
					return $"<color=#ffee33>Object Pool {_prefab.name}. Most Active: {_statMaxActiveCount}. Prewarmed: {_statPrewarmedCount}.</color>";
				}

				return $"Object Pool {_prefab.name}: Most Active {_statMaxActiveCount}. Prewarmed: {_statPrewarmedCount}.";
			}

			return $"Object Pool {_prefab.name}. Most Active: {_statMaxActiveCount}. No prewarm.";
		}
	}
}
