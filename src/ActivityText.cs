/*
 * Shows a text message that floats up 100 units and fades to transparent over TimeToTake seconds,
 * then hides itself. Start records the resting position and colour, so Show must only be called
 * after Start has run. Show turns the text on, puts it back at the start, sets the text and starts
 * the motion that Update drives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivityText : MonoBehaviour
{
    Vector3 StartingPos;
    Vector3 PosToReach;
    Color StartingColor;
    Color ColorToGoTo;

    public float TimeToTake = 1;
    float currentT;

    Text Text;
    bool Move;
    // Start is called before the first frame update
    void Start()
    {
        Text = GetComponent<Text>();
        // The target is the starting position moved up 100 local units, so each message rises by
        // the same amount.
        StartingPos = PosToReach = transform.localPosition;
        PosToReach.y += 100;
        Move = false;
        // Only the target colour's alpha is zeroed, so the text keeps its hue and just fades out.
        StartingColor = ColorToGoTo = Text.color;
        ColorToGoTo.a = 0;
    }

    public void Reset()
    {
        transform.localPosition = StartingPos;
        Text.color = StartingColor;
        currentT = 0;
    }

    public void Show(string TextToShow, bool ShowConfetti = false)
    {
        Active(true);
        // Reset runs after Active(true) and puts back the colour recorded at Start, so the alpha
        // seen at the start of the motion is that recorded alpha.
        Reset();
        Text.text = TextToShow;
        Move = true;
    }
    public void Active(bool state)
    {
        Color c = Text.color;
        if (state)
            c.a = 1;
        else
            c.a = 0;

        Text.color = c;
    }

    // Update is called once per frame
    void Update()
    {
        if (Move)
        {
            // currentT is the fraction of TimeToTake that has passed; for example, with TimeToTake
            // 2 and a 0.5 s frame it grows by 0.25.
            currentT += Time.deltaTime / TimeToTake;
            transform.localPosition = Vector3.Lerp(StartingPos, PosToReach, currentT);
            Text.color = Color.Lerp(StartingColor, ColorToGoTo, currentT);

            // Lerp clamps t at 1, so the position reaches PosToReach and this check is always met.
            if (PosToReach.y - transform.localPosition.y < .1f)
            {
                // Stopping the motion and zeroing the alpha leaves the text hidden until the next
                // Show.
                Move = false;
                Active(false);
            }
        }
    }
}
