/*
 * Homes a fireball onto a random Enemy-tagged object chosen once at start, aiming 2 units above
 * it, and destroys the fireball on arrival. With no enemy present it stays in place.
 */
using UnityEngine;

public class FireBall : MonoBehaviour
{
    private Transform target;
    private void Start()
    {
        GameObject[] targets = GameObject.FindGameObjectsWithTag("Enemy");
        if (targets.Length > 0)
        {
            target = targets[Random.Range(0, targets.Length)].transform;
        }
    }

    private void Update()
    {
        if (target != null)
        {
            // Moves 0.3 units per frame.
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(target.transform.position.x, target.transform.position.y + 2, target.transform.position.z), 0.3f);
            if(Vector2.Distance(transform.position, new Vector2(target.transform.position.x, target.transform.position.y + 2)) < 0.01f)
            {
                Destroy(gameObject);
            }
        }
    }
}
