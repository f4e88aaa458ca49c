/*
 * Keeps this object at the main camera's position each physics step, but only once an object
 * tagged mainHero exists to follow.
 */
using UnityEngine;

public class EnvironmentCameraFollow : MonoBehaviour
{
    [Header("相机跟随目标")]
    public GameObject followTarget;
    void FixedUpdate()
    {
        if (followTarget == null)
        {
            setPlayerAsTarget();
        }
        if (Camera.main != null && followTarget != null)
        {
            transform.position = Camera.main.transform.position;
        }
    }
    private void setPlayerAsTarget()
    {
        followTarget = GameObject.FindGameObjectWithTag("mainHero");
    }
}
