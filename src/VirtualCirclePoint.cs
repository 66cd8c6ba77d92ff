using UnityEngine;

/// <summary>
/// Where the last circle was made. It rolls toward -x with the log, so new circles are spaced
/// from it along the log.
/// </summary>
public class VirtualCirclePoint : MonoBehaviour
{
    private float MoveSpeed;
    private bool Move;

    public void Init()
    {
        MoveSpeed = GameManager.instance.LevelManager.CurrentSpeed;
        Move = true;
    }

    public void UpdateSpeed(float newSpeed)
    {
        MoveSpeed = newSpeed;
    }

    void Update()
    {
        if (Move)
        {
            transform.Translate(Vector3.left * MoveSpeed * Time.deltaTime);
        }
    }
}
