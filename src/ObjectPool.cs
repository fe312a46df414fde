using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of prefab instances. inactivePool holds disabled ones ready to hand out, activePool the
/// ones handed out. Each instance gets a PooledObject pointing back here.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public enum GrowMode
    {
        None = 0,
        AutoGrow = 1,
        RecycleFirst = 2,
    }

    private const int ASYNC_LOAD_COUNT = 50;

    public string poolName;
    public GrowMode growMode = GrowMode.AutoGrow;
    public GameObject pooledObjectPrefab;
    public Transform poolContainer;
    public int initialSize;
    public bool autoReturnWhenDisabled; // If set to false, you will be responsible for all the objects when they're disabled. USE WITH CAUTION!

    bool isInit;
    System.Action<GameObject> instantiatedHandler;

    List<GameObject> inactivePool = new List<GameObject>();
    List<GameObject> activePool = new List<GameObject>();

    public bool IsInit { get { return isInit; } }

    public void InitPool(bool isAsync = false)
    {
        if (isInit)
        {
            // A second call after initialisation does nothing.
            return;
        }

        if (!isAsync)
        {
            if (pooledObjectPrefab != null)
            {
                for (int i = 0; i < initialSize; i++)
                {
                    inactivePool.Add(InstantiatePooledObject());
                }
            }
            isInit = true;
        }
        else
        {
            StartCoroutine(InitPoolAsync());

        }
    }

    IEnumerator InitPoolAsync()
    {
        if (!isInit)
        {
            if (pooledObjectPrefab != null)
            {
                // The first object is made before isInit is set, then one frame is yielded every
                // 50 objects. With 120 objects, yields come at i = 50 and 100.
                inactivePool.Add(InstantiatePooledObject());
            }

            isInit = true;

            if (pooledObjectPrefab != null)
            {
                for (int i = 1; i < initialSize; i++)
                {
                    if (i % ASYNC_LOAD_COUNT == 0)
                    {
                        yield return null;
                    }

                    inactivePool.Add(InstantiatePooledObject());
                }
            }
        }
        else
        {
            yield break;
        }
    }

    public IEnumerator LoadAsyncCoroutine()
    {
        yield return StartCoroutine(InitPoolAsync());
    }

    public GameObject RequestObject()
    {
        GameObject requestedObject;
        // With nothing inactive: AutoGrow instantiates, RecycleFirst takes the oldest active
        // object, and None returns null.
        if (inactivePool.Count == 0)
        {
            switch (growMode)
            {
                case GrowMode.AutoGrow:
                    requestedObject = InstantiatePooledObject();
                    break;
                case GrowMode.RecycleFirst:
                    if (activePool.Count > 0)
                    {
                        requestedObject = activePool[0];
                        activePool.Remove(requestedObject);

                        bool gotRequestedObjectFlag = requestedObject.GetComponent<PooledObject>().autoReturnWhenDisabled;
                        // The reclaimed object is disabled with its autoReturnWhenDisabled
                        // cleared, then the flag is restored; the object goes straight back into
                        // activePool below.
                        requestedObject.GetComponent<PooledObject>().autoReturnWhenDisabled = false;
                        requestedObject.SetActive(false);
                        requestedObject.GetComponent<PooledObject>().autoReturnWhenDisabled = gotRequestedObjectFlag;
                    }
                    else
                    {
                        return null;
                    }
                    break;
                default:
                    return null;
            }

        }
        else
        {
            // Hands out the oldest inactive object first.
            requestedObject = inactivePool[0];
            inactivePool.Remove(requestedObject);
        }

        activePool.Add(requestedObject);

        return requestedObject;
    }

    public void ReturnObject(GameObject returnedObject)
    {
        // Objects not in activePool are ignored, so returning twice has no effect.
        if (activePool.Contains(returnedObject))
        {
            activePool.Remove(returnedObject);
            inactivePool.Add(returnedObject);
            if (returnedObject.activeSelf)
            {
                returnedObject.SetActive(false);
            }
        }
    }

    public void DeactivateAll()
    {
        while (activePool.Count > 0)
        {
            GameObject returnedObject = activePool[0];
            returnedObject.SetActive(false);
            // Each pass must remove the object from activePool, or this loop never ends.
            ReturnObject(returnedObject);
        }
    }

    private GameObject InstantiatePooledObject()
    {
        GameObject pooledObject = GameObject.Instantiate(pooledObjectPrefab);
        pooledObject.transform.SetParent(poolContainer);
        pooledObject.SetActive(false);

        PooledObject pooledObjectComponent = pooledObject.GetComponent<PooledObject>();
        if (pooledObjectComponent == null)
        {
            pooledObjectComponent = pooledObject.AddComponent<PooledObject>();
        }
        pooledObjectComponent.objectPool = this;
        if (autoReturnWhenDisabled)
        {
            // Only true is pushed to the component; false leaves whatever the prefab's component
            // already has.
            pooledObjectComponent.autoReturnWhenDisabled = autoReturnWhenDisabled;
        }

        if (instantiatedHandler != null)
        {
            instantiatedHandler(pooledObject);
        }

        return pooledObject;
    }

    public void DestroyPool()
    {
        StartCoroutine(WaitAndDestroyPool());
    }

    private IEnumerator WaitAndDestroyPool()
    {
        // wait for all pooled objects to be returned to pool, checking every second
        while (activePool.Count > 0)
        {
            // Waits for as long as any object stays active.
            yield return new WaitForSeconds(1);
        }

        // destroy all pooled objects
        for (int i = 0; i < inactivePool.Count; i++)
        {
            Destroy(inactivePool[i]);

            // Yields at i = 0, 50, 100 and so on.
            if (i % ASYNC_LOAD_COUNT == 0)
            {
                yield return null;
            }
        }

        inactivePool.Clear();
        Destroy(this);
    }

    public void DestroyPoolImmediate()
    {
        for (int i = 0; i < activePool.Count; i++)
        {
            Destroy(activePool[i]);
        }
        activePool.Clear();

        for (int i = 0; i < inactivePool.Count; i++)
        {
            Destroy(inactivePool[i]);
        }
        inactivePool.Clear();

        // Destroying this removes only the pool component, not its GameObject.
        Destroy(this);
    }

    public void AddInstantiatedHandler(System.Action<GameObject> handler)
    {
        if (handler == null)
        {
            return;
        }

        if (isInit)
        {
            // Objects made before this handler was added receive it now; later ones receive it
            // when instantiated.
            for (int i = 0; i < activePool.Count; i++)
            {
                handler(activePool[i]);
            }

            for (int i = 0; i < inactivePool.Count; i++)
            {
                handler(inactivePool[i]);
            }
        }

        instantiatedHandler += handler;
    }

    public void RemoveInstantiatedHandler(System.Action<GameObject> handler)
    {
        if (handler == null)
        {
            return;
        }

        instantiatedHandler -= handler;
    }

    // Returns the complete GameObject list of active Objects in an ObjectPool.
    public List<GameObject> GetAllActiveObjects()
    {
        return new List<GameObject>(activePool);
    }
}
