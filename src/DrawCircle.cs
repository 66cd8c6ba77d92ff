using UnityEngine;

public class DrawCircle : MonoBehaviour
{
    public int Segments = 60;
    public float Radius = 1.2f;

    private LineRenderer Line;

    /// <summary>
    /// Draws the ring around the circle's centre. The line starts at the top, so the gradient's
    /// first keys colour the top of the ring.
    /// </summary>
    private void Awake()
    {
        Line = GetComponent<LineRenderer>();
        Line.useWorldSpace = false;
        Line.positionCount = Segments + 1;
        for (int i = 0; i <= Segments; i++)
        {
            float angle = 2 * Mathf.PI * i / Segments;
            Line.SetPosition(i, new Vector3(Mathf.Sin(angle) * Radius, Mathf.Cos(angle) * Radius, 0));
        }
    }

    public void UpdateColor(Gradient gradient)
    {
        Line.colorGradient = gradient;
    }
}
