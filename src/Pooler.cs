using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pooler : MonoBehaviour
{
    public static Pooler instance;

    private Dictionary<string, PoolItem> Pools = new Dictionary<string, PoolItem>();
    private Dictionary<GameObject, Coroutine> DisableStore = new Dictionary<GameObject, Coroutine>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The pool's objects are kept under a PoolItem object of the pool's name.
    /// </summary>
    public void CreatePool(string Name, GameObject Prefab, int amount)
    {
        PoolItem pool = new GameObject(Name).AddComponent<PoolItem>();
        pool.transform.SetParent(transform);
        pool.Pool(Name, Prefab, amount);
        for (int i = 0; i < amount; i++)
        {
            pool.PoolObjects[i].transform.SetParent(pool.transform);
        }
        Pools[Name] = pool;
    }

    /// <summary>
    /// With init true the item is sent "Init"; with false the caller initialises it.
    /// </summary>
    public GameObject GetPoolItem(string Name, Vector3 position, Quaternion rotation, bool init)
    {
        GameObject item = Pools[Name].GetPooledItem();
        item.transform.position = position;
        item.transform.rotation = rotation;
        if (init)
        {
            item.SendMessage("Init");
        }
        return item;
    }

    /// <summary>
    /// Deactivates the item now and puts it back under its pool; a later disable still pending is
    /// cancelled, so it cannot hit the item once it is taken again.
    /// </summary>
    public void DisablePoolItem(GameObject item)
    {
        CancelItemDisable(item);
        item.SetActive(false);
        foreach (PoolItem pool in Pools.Values)
        {
            if (System.Array.IndexOf(pool.PoolObjects, item) >= 0)
            {
                item.transform.SetParent(pool.transform);
            }
        }
    }

    public void DisablePoolItem(GameObject item, float delay)
    {
        CancelItemDisable(item);
        DisableStore[item] = StartCoroutine(DisableInTime(item, delay));
    }

    private IEnumerator DisableInTime(GameObject item, float delay)
    {
        yield return new WaitForSeconds(delay);
        DisableStore.Remove(item);
        DisablePoolItem(item);
    }

    public void CancelItemDisable(GameObject item)
    {
        if (DisableStore.TryGetValue(item, out Coroutine store))
        {
            StopCoroutine(store);
            DisableStore.Remove(item);
        }
    }

    public void DisableAllOfType(string Name)
    {
        foreach (GameObject item in Pools[Name].PoolObjects)
        {
            DisablePoolItem(item);
        }
    }
}
