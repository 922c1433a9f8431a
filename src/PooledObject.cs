using System;
using UnityEngine;

/// <summary>
/// Base of every pooled panel, notification and list item. A prefab keeps one ObjectPool for its
/// copies: GetPooledInstance takes a copy from it (or makes one) and ReturnToPool puts it back.
/// </summary>
public class PooledObject : MonoBehaviour
{
    /// <summary>
    /// The pool this object came from; null for objects placed in a scene rather than taken from
    /// a pool. ObjectPool sets it on each copy it makes.
    /// </summary>
    [NonSerialized]
    public ObjectPool Pool;

    // Kept on the prefab: ObjectPool.GetPool builds a new pool on every call outside the editor.
    [NonSerialized]
    private ObjectPool poolInstanceForPrefab;

    /// <summary>
    /// Called on a prefab: takes an object from the prefab's pool, parents it under parent and
    /// resets its state, as if it were new.
    /// </summary>
    public T GetPooledInstance<T>(Transform parent) where T : PooledObject
    {
        if (poolInstanceForPrefab == null)
        {
            poolInstanceForPrefab = ObjectPool.GetPool(this);
        }

        T instance = (T)poolInstanceForPrefab.GetObject(parent);
        instance.ResetState();
        return instance;
    }

    /// <summary>
    /// Runs on each take from the pool, new copies included.
    /// </summary>
    protected virtual void ResetState()
    {
    }

    /// <summary>
    /// Hides the object in its pool for reuse. An object that came from no pool is destroyed.
    /// </summary>
    public virtual void ReturnToPool()
    {
        if (Pool != null)
        {
            Pool.ReturnObject(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
