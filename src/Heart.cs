/*
 * A UI heart that drops under 2D physics when a life is lost: Fall makes its body dynamic and
 * hides the image five seconds later. Reset cancels that pending hide, freezes the body, zeroes
 * its velocity, returns it to the position recorded in Start and shows the image again, so both
 * methods need Start to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Heart : MonoBehaviour
{
    private Vector3 StartingPos;
    private Rigidbody2D RB2D;
    private Image HeartImage;
    private Coroutine DisableStore;


    private void Start()
    {
        RB2D = GetComponent<Rigidbody2D>();
        HeartImage = GetComponent<Image>();
        RB2D.isKinematic = true;
        StartingPos = transform.position;
    }

    public void Fall()
    {
        RB2D.isKinematic = false;
        DisableStore = StartCoroutine(DisableInTime());
    }

    private IEnumerator DisableInTime()
    {
        yield return new WaitForSeconds(5);
        HeartImage.enabled = false;
        RB2D.isKinematic = true;
    }

    public void Reset()
    {
        if (DisableStore != null)
        {
            StopCoroutine(DisableStore);
        }
        RB2D.isKinematic = true;
        RB2D.velocity = Vector2.zero;
        transform.position = StartingPos;
        HeartImage.enabled = true;
    }
}
