using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Heart : MonoBehaviour
{
    private Vector3 StartingPos;
    private Rigidbody2D RGB2;
    private Image HeartImage;
    private Coroutine DisableStore;


    private void Start()
    {
        RGB2 = GetComponent<Rigidbody2D>();
        HeartImage = GetComponent<Image>();
        // Kept kinematic so the heart stays in place until Fall lets physics move it.
        RGB2.isKinematic = true;
        StartingPos = transform.position;
    }

    public void Fall()
    {
        RGB2.isKinematic = false;
        DisableStore = StartCoroutine(DisableInTime());
    }

    private IEnumerator DisableInTime()
    {
        yield return new WaitForSeconds(5);
        HeartImage.enabled = false;
        RGB2.isKinematic = true;
    }

    /// <summary>
    /// Stops any pending hide so it cannot blank a heart that was just restored.
    /// </summary>
    public void Reset()
    {
        if (DisableStore != null)
        {
            StopCoroutine(DisableStore);
        }
        RGB2.isKinematic = true;
        RGB2.velocity = Vector2.zero;
        transform.position = StartingPos;
        HeartImage.enabled = true;
    }
}
