/*
 * Keeps inactive copies of a PooledObject prefab under a per-prefab pool GameObject so they can be
 * reused instead of instantiated again. GetPool finds or creates the pool, GetObject hands out the
 * most recently returned copy or a new instance, and ReturnObject re-parents, hides and stacks it
 * again. Each new instance records its pool, and ReturnObject relies on that to find where to park
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour {

	/// <summary>
	/// Shared by every pool and looked up by name only once, then cached; each new pool object is
	/// made its child.
	/// </summary>
	private static GameObject poolParent;
	private PooledObject prefab;
	private List<PooledObject> availableObjects = new List<PooledObject>();

	public static ObjectPool GetPool(PooledObject prefab) {

		GameObject obj;

		// This finds pools in Edit mode.
		if (Application.isEditor)
		{
			// In the editor, an existing object named after the prefab plus " Pool" is reused if
			// it has an ObjectPool; outside the editor a new pool is always built.
			obj = GameObject.Find(prefab.name + " Pool");
			if (obj)
			{
				ObjectPool objectPool = obj.GetComponent<ObjectPool>();
				if (objectPool)
				{
					return objectPool;
				}
			}
		}

		// Didn't find one, so build one at runtime.
		obj = new GameObject(prefab.name + " Pool");
		if(poolParent == null) {
			poolParent = GameObject.Find ("UI Object Pools");
		}
		obj.transform.parent = poolParent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		ObjectPool pool = obj.AddComponent<ObjectPool>();
		pool.prefab = prefab;
		return pool;
	}
	
	public PooledObject GetObject(Transform newParent) {
		PooledObject pooledObject;

		// Takes from the end of the list, so the last returned object is the first reused and
		// removal needs no shifting.
		int lastAvailableIndex = availableObjects.Count - 1;
		if(lastAvailableIndex >= 0) {
			pooledObject = availableObjects[lastAvailableIndex];
			availableObjects.RemoveAt(lastAvailableIndex);
		}
		else {
			pooledObject = Instantiate(prefab);
			pooledObject.Pool = this;
		}

		pooledObject.transform.parent = newParent;
		pooledObject.transform.localScale = Vector3.one;
		pooledObject.transform.localPosition = Vector3.zero;
		pooledObject.transform.localRotation = Quaternion.identity;
		// Matching the layer lets layer-based camera culling treat the object like its new parent.
		pooledObject.gameObject.layer = newParent.gameObject.layer;
		pooledObject.gameObject.SetActive(true);
		return pooledObject;
	}
	
	public void ReturnObject(PooledObject obj) {
		obj.transform.parent = obj.Pool.transform; // parent back to the pool
		obj.gameObject.SetActive(false); // hide it
		availableObjects.Add(obj); // add it
	}

	public void ClearPool()
	{
		// Passing true includes the inactive returned objects; objects currently handed out live
		// under other parents and are not found here.
		PooledObject[] pooledObjects = GetComponentsInChildren<PooledObject>(true);
		for (int i = pooledObjects.Length - 1; i >= 0; i--)
		{
			DestroyImmediate(pooledObjects[i].gameObject);
		}
		availableObjects.Clear();
	}
}
