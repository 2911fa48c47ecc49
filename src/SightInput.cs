/*
 * Casts a ray along the object's forward axis each frame to track what is in sight. It sends
 * OnSightEnter and OnSightExit as the hit object changes, and OnSightAccepted once after the same
 * object stays hit for AcceptDelay milliseconds.
 */
using UnityEngine;

public class SightInput : MonoBehaviour
{
    GameObject currentTarget;
    [Tooltip("Required milliseconds of hold target in sight to accept.")]
    public float AcceptDelay;
    float currentSightAcceptTime;
    bool currentTargetAccepted;

    void Update()
    {
        RaycastHit hitInfo;
        
        if(Physics.Raycast(transform.position, transform.forward, out hitInfo))
        {
            if(currentTarget == hitInfo.collider.gameObject)
            {
                // The accepted flag limits acceptance to once per stretch of gaze; looking away
                // and back starts a new delay.
                if(Time.realtimeSinceStartup > currentSightAcceptTime && !currentTargetAccepted)
                {
                    currentTargetAccepted = true;
                    hitInfo.collider.gameObject.SendMessage("OnSightAccepted", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                if(currentTarget != null) currentTarget.SendMessage("OnSightExit", SendMessageOptions.DontRequireReceiver);

                hitInfo.collider.gameObject.SendMessage("OnSightEnter", SendMessageOptions.DontRequireReceiver);
                currentTarget = hitInfo.collider.gameObject;

                // Converts milliseconds to seconds, e.g. 1500 gives a deadline 1.5 s ahead in
                // unscaled real time.
                currentSightAcceptTime = Time.realtimeSinceStartup + AcceptDelay / 1000;
                currentTargetAccepted = false;
            }
        }
        else
        {
            if(currentTarget != null) currentTarget.SendMessage("OnSightExit", SendMessageOptions.DontRequireReceiver);
            // Clearing the target means a later miss sends no second exit.
            currentTarget = null;
        }
    }
}
