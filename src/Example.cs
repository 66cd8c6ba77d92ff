/*
 * Shows pooler use: it builds a pool of 100 copies of the prefab and takes one item. It asks for
 * that item to be disabled after 5 seconds, then calls CancelItemDisable on it at the 5-second
 * mark.
 */
using UnityEngine;
public class Example : MonoBehaviour
{
    public GameObject Prefab;
    private GameObject g;
    void Start()
    {
        Pooler.instance.CreatePool(Prefab.name, Prefab, 100);
        g = Pooler.instance.GetPoolItem(Prefab.name, transform.position, Quaternion.identity, true);
        Pooler.instance.DisablePoolItem(g, 5);
        Invoke("StopDisable", 5);
    }
    void StopDisable()
    {
        Pooler.instance.CancelItemDisable(g);
    }
}
