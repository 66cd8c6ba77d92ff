/*
 * Moves a circle along its own facing direction at a speed taken from the level manager. Its first
 * direction is one of four right-angle turns picked at random, and each later turn adds 90 degrees
 * through a rotation coroutine. Once the circle is more than 10 units behind the cutter on the x
 * axis, it takes itself out of the level's hit-point list and goes back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class Circle : MonoBehaviour
{
    [HideInInspector]
    public bool hit;
    bool Move;
    [HideInInspector]
    public bool isRush;

    float MoveSpeed = 2;
    public int ScoreToGive = 100;

    DrawCircle DC;

    Coroutine TurnStore;
    /// <summary>
    /// This is the rotation the circle is turning toward, not the angle it has reached so far in
    /// the middle of a turn.
    /// </summary>
    Quaternion currentRotation;

    public void TurnLeft()
    {
        Turn(1);
    }

    public void TurnRight()
    {
        Turn(-1);
    }

    void Turn(int dir)
    {
        if (TurnStore != null)
        {
            StopCoroutine(TurnStore);
        }

        // Building on the target instead of transform.rotation makes quick turns add up: two fast
        // TurnLeft calls stop the first coroutine and aim at +180 degrees, not at the halfway
        // angle plus 90.
        Quaternion endRotation = currentRotation; 
        
        endRotation *= Quaternion.Euler(0, 0, dir * 90);

        TurnStore = StartCoroutine(GameManager.instance.LevelManager.RotateToDir(transform,transform.rotation,endRotation));

        currentRotation = endRotation;
    }

    void Start()
    {
        DC = GetComponent<DrawCircle>();

    }

    void Init()
    {
        if (DC == null)
        {
            DC = GetComponent<DrawCircle>();
        }

        hit = false;

        // The rush flag and gradient come from the level manager when the circle starts, and
        // UpdateRushCircle can change them later.
        isRush = GameManager.instance.LevelManager.isRush;
        
        if (isRush)
        {
            DC.UpdateColor(GameManager.instance.LevelManager.RushColoredGradient);
        }
        else
        {
            DC.UpdateColor(GameManager.instance.LevelManager.ColoredGradient);

        }


        MoveSpeed = GameManager.instance.LevelManager.CurrentSpeed;
        SetRandomDir();

        StartMovement();
    }

    void SetRandomDir()
    {
        // Random.Range with int bounds leaves out the upper bound, so rand is 0 to 3 and the
        // default case is never reached.
        int rand = Random.Range(0, 4);

        float rot = 0;

        switch (rand)
        {
            case 0:
                rot = 0;
                break;
            case 1:
                rot = 180;
                break;
            case 2:
                rot = 90;
                break;
            case 3:
                rot = -90;
                break;
            default:
                break;
        }

        // The random turn is applied on top of the current rotation, and currentRotation is then
        // synced so that later turns start from it.
        transform.rotation =   transform.rotation* Quaternion.Euler(0, 0, rot);

        currentRotation = transform.rotation;
    }

  

    // Update is called once per frame
    void Update()
    {
        if (Move)
        {
            // Only the x coordinates are compared, so height and depth do not count toward the
            // 10-unit limit.
            if (Vector2.Distance(new Vector2(transform.position.x,0),new Vector2(Cutter.instance.transform.position.x,0)) > 10)
            {
                // A circle more than 10 units ahead of the cutter keeps moving; only one that is
                // behind it is removed.
                if (transform.position.x < Cutter.instance.transform.position.x)
                {
                    GameManager.instance.LevelManager.HitPointCirlesInGame.Remove(this);
                    Pooler.instance.DisablePoolItem(this.gameObject);
                }
            }
            MoveCircle();
        }
    }

    void MoveCircle()
    {
        // Translate works in local space by default, so the rotation picks which way Vector3.back
        // goes in the world.
        transform.Translate(Vector3.back * MoveSpeed * Time.deltaTime);
    }

    public void StartMovement()
    {
        Move = true;

    }
    public void StopMovement()
    {
        Move = false;
    }

    public void UpdateSpeed(float newSpeed)
    {
        MoveSpeed = newSpeed;
    }

    public void UpdateRushCircle(bool state, Gradient Color)
    {
        isRush = state;
        DC.UpdateColor(Color);
    }
}
