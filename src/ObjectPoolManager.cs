using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of pools by name; every pool is an ObjectPool component on this object.
/// </summary>
public class ObjectPoolManager : MonoSingleton<ObjectPoolManager>
{
    Dictionary<string, ObjectPool> objectPools = new Dictionary<string, ObjectPool>();

    protected override void init()
    {
        base.init();
    }

    public IEnumerator LoadAsyncCoroutine()
	{
        Debug.Log("Loading ObjectPoolManager...");

        // To support local objects being added in a merged scene
        ObjectPool[] allPools = GetComponents<ObjectPool>();
        for (int i = 0; i < allPools.Length; ++i)
        {
            if (!allPools[i].IsInit)
            {
                if (!objectPools.ContainsValue(allPools[i])) AddPool(allPools[i]);
                yield return StartCoroutine(allPools[i].LoadAsyncCoroutine());
                yield return null;
            }
        }
	}

	private void AddPool(ObjectPool objectPool)
    {
		// Empty or taken names become "ObjectPool" plus (Count + 1), so with 2 pools a duplicate
		// becomes "ObjectPool3". The loop tries the next number if that name is also taken.
		int suffix = objectPools.Count;
		while (objectPools.ContainsKey(objectPool.poolName) || objectPool.poolName == string.Empty)
		{
			string name = "ObjectPool" + (++suffix);
			Debug.LogWarning("ObjectPool named [" + objectPool.poolName + "] already exists. It has been renamed to " + name);
			objectPool.poolName = name;
		}

		objectPools.Add(objectPool.poolName, objectPool);
    }

	private void RemovePool(string poolName)
    {
        if (objectPools.ContainsKey(poolName))
		{
			objectPools.Remove(poolName);
		}
		else
		{
			Debug.LogError("ObjectPool named [" + poolName + "] not found.");
		}
    }

	public ObjectPool GetPool(string poolName)
	{
		if (objectPools.ContainsKey(poolName))
		{
			return objectPools[poolName];
		}
		else
		{
			Debug.LogError("ObjectPool named [" + poolName + "] not found.");
			return null;
		}
	}

	public bool HasPool(string poolName)
	{
		return objectPools.ContainsKey(poolName);
	}

	public ObjectPool CreatePool(string poolName, GameObject pooledObjectPrefab, Transform poolContainer = null, int initialSize = 10, ObjectPool.GrowMode growMode = ObjectPool.GrowMode.AutoGrow, bool autoReturnWhenDisabled = true, System.Action<GameObject> instantiatedHandler = null, bool isAsync = false, bool isInit = true)
	{
		ObjectPool objectPool = gameObject.AddComponent<ObjectPool>();

		objectPool.poolName = poolName;
		objectPool.pooledObjectPrefab = pooledObjectPrefab;
		objectPool.poolContainer = poolContainer;
		objectPool.initialSize = initialSize;
		objectPool.growMode = growMode;
		objectPool.autoReturnWhenDisabled = autoReturnWhenDisabled;
		objectPool.AddInstantiatedHandler(instantiatedHandler);

		// The pool is registered before InitPool. With isInit false, initialisation is left to the
		// caller.
		AddPool(objectPool);
		if (isInit) objectPool.InitPool(isAsync);

		return objectPool;
	}

	public void DestroyPool(ObjectPool objectPool)
	{
		// A null pool is ignored; otherwise it is unregistered before being destroyed.
		if (objectPool != null)
		{
			RemovePool(objectPool.poolName);
			objectPool.DestroyPool();
		}
	}

	public void DestroyPool(string poolName)
	{
		ObjectPool objectPool = GetPool(poolName);
		DestroyPool(objectPool);
	}

	public void DestroyPoolImmediate(ObjectPool objectPool)
	{
		if (objectPool != null)
		{
			RemovePool(objectPool.poolName);
			objectPool.DestroyPoolImmediate();
		}
	}

	public void DestroyPoolImmediate(string poolName)
	{
		ObjectPool objectPool = GetPool(poolName);
		DestroyPoolImmediate(objectPool);
	}

	public GameObject RequestObject(string poolName)
    {
        ObjectPool objectPool = GetPool(poolName);
        if(objectPool != null)
        {
            return objectPool.RequestObject();
        }
        return null;
    }
}
