using System.Collections.Generic;
using UnityEngine;

public class LogCutPart : MonoBehaviour
{
    private Rigidbody RB;


    //called by the base log  
    public void Init()
    {
        CheckHitPoints();//check to see if there is any hitpoints that were from the base log

        if (RB == null)
        {
            RB = GetComponent<Rigidbody>();
        }
        // Pooled parts can come back with old velocity, so it is cleared before the new push.
        RB.velocity = Vector3.zero;

        // X in -1..0, y in 0..1, z in -1..1, so the part is thrown backward or sideways and never
        // downward.
        Vector3 RandomDir = new Vector3(Random.Range(-1f, 0f), Random.Range(0f, 1f), Random.Range(-1f, 1f));
        RB.AddForce(RandomDir * 3, ForceMode.Impulse);
        Pooler.instance.DisablePoolItem(gameObject, 5f);
    }

    private void CheckHitPoints()
    {
        Circle[] CheckHits = GameManager.instance.LevelManager.HitPointCirlesInGame.ToArray();
        // Circles at or left of this part's x plus its y scale are moved onto this part so they
        // fly off with it, and leave the in-game list.
        Circle[] HitPoints=System.Array.FindAll(CheckHits, item => item.transform.position.x <= transform.position.x+transform.localScale.y);//find any hit point
        for (int i = 0; i < HitPoints.Length; i++)
        {
            HitPoints[i].transform.SetParent(transform);
            HitPoints[i].StopMovement();
            GameManager.instance.LevelManager.HitPointCirlesInGame.Remove(HitPoints[i]);
            Pooler.instance.DisablePoolItem(HitPoints[i].gameObject, 3f);

        }
    }
}
