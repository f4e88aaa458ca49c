/*
 * Destroys its own object delay seconds after Start runs.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float delay = 5;

    private void Start()
    {
        Invoke("DestroySelf", delay);
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }
}
