using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScoreGainedController : MonoBehaviour
{
    public float RiseHeight = 1;

    /// <summary>
    /// Shows the text where the item was placed, rising and fading out over time seconds, then
    /// gives the item back to the pool.
    /// </summary>
    public void Init(string TextToShow, float time)
    {
        StartCoroutine(RiseAndFade(TextToShow, time));
    }

    private IEnumerator RiseAndFade(string TextToShow, float time)
    {
        Text Text = GetComponent<Text>();
        Text.text = TextToShow;
        Vector3 StartingPos = transform.position;
        Color StartingColor = Text.color;
        StartingColor.a = 1;
        Color ColorToGoTo = StartingColor;
        ColorToGoTo.a = 0;
        for (float t = 0; t < 1; t += Time.deltaTime / time)
        {
            transform.position = StartingPos + Vector3.up * RiseHeight * t;
            Text.color = Color.Lerp(StartingColor, ColorToGoTo, t);
            yield return null;
        }
        Pooler.instance.DisablePoolItem(gameObject);
    }
}
