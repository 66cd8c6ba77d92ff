/*
 * Keeps the cutter resting on the track every frame by setting its y to the track's y, plus half
 * the mesh height, plus Offset. It shares itself through a static instance.
 */
using UnityEngine;

public class Cutter : MonoBehaviour
{
    public static Cutter instance;
    public GameObject Track;
    public float Offset;
    float SizeOffset;


    void Start()
    {
        instance = this;
        // Half the mesh's height lifts the cutter's centre so that its bottom sits at the track's
        // height.
        SizeOffset = GetComponent<MeshFilter>().mesh.bounds.size.y/2;
    }


    void Update()
    {
        Vector3 TempPos = transform.position;

        TempPos.y = (Track.transform.position.y + SizeOffset + Offset);

        transform.position = TempPos;
    }
}
