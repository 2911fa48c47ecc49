/*
 * Each frame eases this object's position and rotation toward Target, or its position toward the
 * midpoint of Target and SecondTarget when a second one is set.
 */
using UnityEngine;

public class SyncTransform : MonoBehaviour
{
    public GameObject Target;
    public GameObject SecondTarget;
    public bool IsSyncPosition;
    public bool IsSyncRotation;
    [Range(0, 1)] // Smooth == 1 may not work with lerp
    public float Smooth = 0.2f;
   
    void Update()
    {
        if(SecondTarget == null)
        {
            // Smooth is the fraction of the remaining gap closed per frame, e.g. 0.2 closes a 1 m
            // gap to 0.8 m.
            if(IsSyncPosition) transform.position = Vector3.Lerp(transform.position, Target.transform.position, Smooth);
            if(IsSyncRotation) transform.rotation = Quaternion.Lerp(transform.rotation, Target.transform.rotation, Smooth);
        }

        else
        {
            if(IsSyncPosition) transform.position = Vector3.Lerp(transform.position, (Target.transform.position + SecondTarget.transform.position) / 2, Smooth);
            // Rotation still follows Target alone; SecondTarget only affects position.
            if(IsSyncRotation) transform.rotation = Quaternion.Lerp(transform.rotation, Target.transform.rotation, Smooth);
        }
    }
}
