/*
 * Moves the object with the mouse inside a square of plus or minus MovableScope in local space,
 * easing toward the target.
 */
using UnityEngine;

public class HandController : MonoBehaviour
{
    public float MovableScope = 0.2f;
    public float Sensivity = 0.5f;
    
    void Update()
    {
        Vector3 pos = new Vector3(Mathf.Clamp(transform.localPosition.x + Input.GetAxis("Mouse X") * Sensivity, -MovableScope, MovableScope), Mathf.Clamp(transform.localPosition.y + Input.GetAxis("Mouse Y") * Sensivity, -MovableScope, MovableScope), 0);
        // Closes 30% of the gap each frame; e.g. at x 0.1 with a clamped target of 0.2, x becomes
        // 0.13.
        transform.localPosition = Vector3.Lerp(transform.localPosition, pos, 0.3f);
    }
}
