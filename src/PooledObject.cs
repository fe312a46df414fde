using UnityEngine;

public class PooledObject : MonoBehaviour
{
	public ObjectPool objectPool;
    public bool autoReturnWhenDisabled = false;

    /// <summary>
    /// With autoReturnWhenDisabled, deactivating the object hands it back to its pool.
    /// </summary>
    void OnDisable()
    {
		if (autoReturnWhenDisabled)
		{
			ReturnObject();
		}
    }

    public void ReturnObject()
    {
        if(objectPool != null)
        {
            objectPool.ReturnObject(gameObject);
        }
    }

}
