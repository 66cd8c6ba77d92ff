/*
 * Holds one named pool of objects that are instantiated up front and start inactive. GetPooledItem
 * gives back the first inactive copy after turning it on, or null when every copy is in use,
 * because the pool never grows.
 */
using UnityEngine;
public class PoolItem : MonoBehaviour
{
    public string PoolName;
    public GameObject[] PoolObjects;

    public void Pool(string Name, GameObject Item, int amount)
    {
        PoolName = Name;
        // The array size is fixed at amount, which caps how many of these objects can be active at
        // once.
        PoolObjects = new GameObject[amount];
        for (int i = 0; i < amount; i++)
        {
            GameObject g = Instantiate(Item);
            g.SetActive(false);
            PoolObjects[i] = g;
        }
    }

    public GameObject GetPooledItem()
    {
        for (int i = 0; i < PoolObjects.Length; i++)
        {
            // activeSelf reads only the object's own flag, so an object whose parent is inactive
            // but which is itself flagged active still counts as in use.
            if (!PoolObjects[i].activeSelf)
            {
                PoolObjects[i].SetActive(true);
                return PoolObjects[i];
            }
        }
        return null;
    }
}
