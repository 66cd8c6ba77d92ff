using System.Collections;
using UnityEngine;

public class SimpleCameraShake : MonoBehaviour
{
    public static SimpleCameraShake Instance;

    private Vector3 RestPosition;
    private Coroutine ShakeStore;

    private void Awake()
    {
        Instance = this;
        RestPosition = transform.localPosition;
    }

    /// <summary>
    /// Moves the camera toward random points up to strength units about its rest place, speed
    /// times a second, for duration seconds; fadeOut lowers the strength to 0 over that time.
    /// </summary>
    public void ShakeCamera(float strength, float duration, bool fadeOut, float speed)
    {
        if (ShakeStore != null)
        {
            StopCoroutine(ShakeStore);
        }
        ShakeStore = StartCoroutine(Shake(strength, duration, fadeOut, speed));
    }

    private IEnumerator Shake(float strength, float duration, bool fadeOut, float speed)
    {
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float amount = fadeOut ? strength * (1 - t / duration) : strength;
            Vector3 target = RestPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * amount;
            transform.localPosition = Vector3.Lerp(transform.localPosition, target, Time.deltaTime * speed);
            yield return null;
        }
        transform.localPosition = RestPosition;
        ShakeStore = null;
    }
}
